/*
 * Ctrl casts the base class's GetOrCreateComponent result to UDDataUI; CreateComponent builds a
 * new one.
 */
using Dralalio.Unides.UDDataUICtrl;
using UACommonDlg;

namespace Dralalio.SDK.Controls
{
    public class SDKUdDataUI : UAComponentBase, IUAComponent<UDDataUI>
    {
        public UDDataUI Ctrl => (UDDataUI)GetOrCreateComponent();
        public override UVComponent CreateComponent()
        {
            UDDataUI dataUI = new UDDataUI();
            return dataUI;
        }
    }
}
