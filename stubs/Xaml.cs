// Stand-in for the Windows Runtime (Windows.UI.Xaml): the base class of an app.
namespace Windows.UI.Xaml
{
    public class Application
    {
    }
}
