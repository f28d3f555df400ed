/*
 * Entry subclass declaring no members beyond an empty constructor.
 */
namespace SignInAndSignUpUI.Handlers
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
        }
    }
}
