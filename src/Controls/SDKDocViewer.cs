/*
 * Ctrl returns the base class's GetOrCreateComponent result cast to ImageViewerCtrl;
 * CreateComponent builds a new one.
 */
using ImageViewerControl;
using UACommonDlg;

namespace Dralalio.SDK.Controls
{
    public class SDKDocViewer : UAComponentBase, IUAComponent<ImageViewerCtrl>
    {
        public ImageViewerCtrl Ctrl => (ImageViewerCtrl)GetOrCreateComponent();
        public override UVComponent CreateComponent()
        {
            ImageViewerCtrl docViewer = new ImageViewerCtrl();
            return docViewer;
        }
    }
}
