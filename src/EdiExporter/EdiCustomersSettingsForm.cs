using System.Resources;
using System.Windows.Forms;

namespace EdiExporter
{
    public enum CustomerEdiType
    {
        Lorneren, Privibex, None
    }
}
