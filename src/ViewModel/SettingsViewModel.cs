using BrineRex.Common;

namespace BrineRex.ViewModel
{
    public class SettingsViewModel : NotifyBase
    {
    }
}
