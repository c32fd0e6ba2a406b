using System.Windows;

namespace Ganimede
{
    public partial class App : Application
    {
    }
}
