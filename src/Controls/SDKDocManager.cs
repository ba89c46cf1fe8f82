/*
 * Ctrl returns the base class's GetOrCreateComponent result cast to UADocManager; CreateComponent
 * builds a new one.
 */
using UADocManagerCtrl;
using UACommonDlg;

namespace Dralalio.SDK.Controls
{
    public class SDKDocManager : UAComponentBase, IUAComponent<UADocManager>
    {
        public UADocManager Ctrl => (UADocManager)GetOrCreateComponent();
        public override UVComponent CreateComponent()
        {
            UADocManager docManager = new UADocManager();
            return docManager;
        }
    }
}
