/*
 * Carries only a string Key that names an event.
 */
namespace SelviVex.Mvvm.Model
{
    public class CustomEventInfo
    {
        public string Key { get; set; }
    }
}
