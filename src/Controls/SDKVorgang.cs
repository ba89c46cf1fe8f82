/*
 * Exposes a UAVorgangCtrl as an SDK component: CreateComponent builds a new control, and Ctrl
 * returns the component typed as UAVorgangCtrl.
 */
using UACommonDlg;
using UADocManagerCtrl;
using common_cs;

namespace Dralalio.SDK.Controls
{
    internal class SDKVorgang : UAComponentBase, IUAComponent<UAVorgangCtrl>
    {
        /// <summary>
        /// The cast throws InvalidCastException if the base returns a component of another type.
        /// </summary>
        public UAVorgangCtrl Ctrl => (UAVorgangCtrl)GetOrCreateComponent();
        public override UVComponent CreateComponent()
        {
            UAVorgangCtrl vorgangCtrl = new UAVorgangCtrl();
            return vorgangCtrl;
        }
    }
}
