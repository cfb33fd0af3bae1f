/*
 * Contract returning a Theme value either directly or through an awaitable Task.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace telteBex
{
    public interface IEnvironment
    {
        Theme GetOperatingSystemTheme();

        Task<Theme> GetOperatingSystemThemeAsync();
    }
}
