/*
 * Declares what a UI element must support: gaining and losing focus, taking key-down and key-up
 * codes as ints with a bool reply, and reporting whether it is active.
 */
using Microsoft.Win32;
using System.Windows;
using System.Dynamic;
using Newtonsoft.Json;
using Microsoft.Xna.Framework;
using com.alremex.meat.input;

namespace com.alremex.meat.gameutil{
    public interface UIComponent
    {

        void getFocus();

        void loseFocus();

        bool keyDownEvent(int k);

        bool keyUpEvent(int k);

   
        bool Active { get; }


    }

}
