/*
 * Ctrl hands out the control from the base class's GetOrCreateComponent, cast to UAAnnoDocViewer;
 * CreateComponent supplies a new one.
 */
using UAAnnoDocViewerCtrl;
using UACommonDlg;

namespace Dralalio.SDK.Controls
{
    public class SDKAnnDocViewer : UAComponentBase, IUAComponent<UAAnnoDocViewer>
    {
        public UAAnnoDocViewer Ctrl => (UAAnnoDocViewer)GetOrCreateComponent();
        public override UVComponent CreateComponent()
        {
            UAAnnoDocViewer annDocViewer = new UAAnnoDocViewer();
            return annDocViewer;
        }
    }
}
