namespace MauiApp1.MVVM
{
    /// <summary>
    /// The binding context of the stock issue page; the page binds none of its members.
    /// </summary>
    public class ComplaintViewModel : BindableObject
    {
    }
}
