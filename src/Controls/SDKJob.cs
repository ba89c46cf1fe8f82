/*
 * Ctrl casts the base class's GetOrCreateComponent result to UAJobCtrl; CreateComponent builds a
 * new one.
 */
using UADocManagerCtrl;
using UACommonDlg;

namespace Dralalio.SDK.Controls
{
    public class SDKJob : UAComponentBase, IUAComponent<UAJobCtrl>
    {
        public UAJobCtrl Ctrl => (UAJobCtrl)GetOrCreateComponent();
        public override UVComponent CreateComponent()
        {
            UAJobCtrl jobCtrl = new UAJobCtrl();
            return jobCtrl;
        }
    }
}
