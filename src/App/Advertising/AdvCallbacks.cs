/*
 * Holds the optional hooks fired around one advertisement display.
 */
using System;

namespace Welvalin.App.Advertising {
    public class AdvCallbacks {
        public Action BeforeShowAdv;
        public Action AfterShowAdv;
        public Action OnSuccessShowed;
        public Action OnFailed;
    }
}
