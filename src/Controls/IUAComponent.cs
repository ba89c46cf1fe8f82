using ImageViewerControl;
using System.Windows.Forms;
using UAAnnoDocViewerCtrl;
using Dralalio.DB;
namespace Dralalio.SDK.Controls
{
    /// <summary>
    /// Gives callers typed access to the wrapped control; Ctrl is always an instantiated component.
    /// </summary>
    public interface IUAComponent<T>
    {
        /// <summary>
        /// Immer instanziierter Component als Zugriffsweg- z.B. zur Aktualisierung der Sprache
        /// </summary>
        T Ctrl { get; }
    }
}
