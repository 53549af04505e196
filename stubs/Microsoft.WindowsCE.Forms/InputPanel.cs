// Stand-in for the device's on-screen keyboard (SIP) of Microsoft.WindowsCE.Forms, with only
// the members that the dialogs use. As on the device there is one keyboard: every InputPanel
// shares its state, and setting Enabled on any one raises EnabledChanged on each.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        private static bool _bEnabled = false;
        private static readonly List<WeakReference> _panels = new List<WeakReference>();

        public event EventHandler EnabledChanged;

        public InputPanel()
        {
            lock (_panels)
            {
                _panels.RemoveAll(delegate(WeakReference panel) { return !panel.IsAlive; });
                _panels.Add(new WeakReference(this));
            }
        }

        public bool Enabled
        {
            get { return _bEnabled; }
            set
            {
                if (_bEnabled == value)
                    return;
                _bEnabled = value;

                WeakReference[] panels;
                lock (_panels)
                    panels = _panels.ToArray();
                foreach (WeakReference reference in panels)
                {
                    InputPanel panel = reference.Target as InputPanel;
                    if (panel != null && panel.EnabledChanged != null)
                        panel.EnabledChanged(panel, EventArgs.Empty);
                }
            }
        }

        // The keyboard of a 240 x 320 device, above its 26 pixel menu bar.
        public Rectangle Bounds
        {
            // Fixed in this stub, whereas the device's InputPanel reports where the keyboard
            // currently is.
            get { return new Rectangle(0, 214, 240, 80); }
        }
    }
}
