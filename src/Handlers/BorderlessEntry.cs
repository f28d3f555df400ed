/*
 * An Entry subclass that adds no members or behaviour of its own.
 */
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls;

namespace MauiApp1.Handlers
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry()
        {
        }
    }
}
