using System.Windows.Forms;

namespace Gallefen.Apps.Browser
{
    /// <summary>
    /// What a plugin receives: the embedded browser control of its window.
    /// </summary>
    interface PluginWindowInterface
    {
        WebBrowser Browser { get; }
    }
}
