/*
 * COM-visible object whose public methods a script host can call: RightClick writes a fixed log
 * entry, and ShowMessage writes its argument to the console.
 */
using PetDesktopApp.Helper.Log;
using System;
using System.Runtime.InteropServices;

namespace PetDesktopApp.Web
{
    [ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.AutoDual)]
    public class ScriptCallbackObject
    {
        public void RightClick() {
            LogUtil.LogInfo("·ΖΚ±ΎΝ", true);
        }
        public void ShowMessage(string arg)
        {
            Console.WriteLine(arg);
        }
    }
}
