// Stand-ins for the product's WinForms controls: blank user controls. The desktop application that
// draws and drives them is a host program and is not rebuilt.
using System.Windows.Forms;
using Dralalio.Unides.UDDataUICtrl;

namespace UACommonDlg
{
    public class UVComponent : UserControl
    {
    }

    /// <summary>
    /// Base of the SDK's control wrappers: the control is created once through CreateComponent and
    /// the same one is handed back on every later call.
    /// </summary>
    public abstract class UAComponentBase
    {
        private UVComponent _component;

        public abstract UVComponent CreateComponent();

        protected UVComponent GetOrCreateComponent()
        {
            if (_component == null)
                _component = CreateComponent();
            return _component;
        }
    }
}

namespace UADocManagerCtrl
{
    public class UAVorgangCtrl : UACommonDlg.UVComponent
    {
    }

    public class UADocManager : UACommonDlg.UVComponent
    {
    }

    public class UAJobCtrl : UACommonDlg.UVComponent
    {
    }
}

namespace ImageViewerControl
{
    public class ImageViewerCtrl : UACommonDlg.UVComponent
    {
    }
}

namespace UAAnnoDocViewerCtrl
{
    public class UAAnnoDocViewer : UACommonDlg.UVComponent
    {
    }
}

namespace Dralalio.Unides.UDDataUICtrl
{
    public interface IUDInputMask
    {
    }

    public interface IUDJournal
    {
    }

    public class UDDataUI : UACommonDlg.UVComponent
    {
    }
}

namespace Dralalio.UACommonUD
{
    public class UDJournalAddCtrl : UACommonDlg.UVComponent, IUDJournal
    {
    }
}
