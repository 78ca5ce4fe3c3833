using System.Windows;

namespace AlsaFen
{
    public partial class App : Application
    {
    }
}
