/*
 * One weather alert of a station, as SOLNOTECWeatherDevice keeps them in its alerts list. The
 * library holds no alert details of its own: whoever fills the list decides what an alert carries.
 */
namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Describes one weather alert.
    /// </summary>
    public class SOLNOTECWeatherAlert
    {
    }
}
