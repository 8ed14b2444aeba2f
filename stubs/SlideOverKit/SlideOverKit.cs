// Stand-in for SlideOverKit (no registry serves it): the slide menu types the app uses. The host
// stand-in assigns ShowMenuAction and HideMenuAction and draws the menu while IsShown is true.
using System;
using Xamarin.Forms;

namespace SlideOverKit
{
    public enum MenuOrientation
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }

    public class SlideMenuView : ContentView
    {
        public bool IsShown { get; set; }
        public bool IsFullScreen { get; set; }
        public MenuOrientation MenuOrientations { get; set; }
        public Color BackgroundViewColor { get; set; }
    }

    public interface IMenuContainerPage
    {
        SlideMenuView SlideMenu { get; set; }
        Action ShowMenuAction { get; set; }
        Action HideMenuAction { get; set; }
    }
}
