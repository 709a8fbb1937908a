/*
 * The kind of one physical weather sensor row. The zero value means that no kind was decoded, the
 * value a new SOLNOTECWeatherSensor holds until its kind is set.
 */
namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Kinds of physical weather sensor.
    /// </summary>
    public enum SOLNOTECWeatherSensorKind
    {
        /// <summary>
        /// No kind was decoded.
        /// </summary>
        None = 0,

        /// <summary>
        /// Measures temperature.
        /// </summary>
        Temperature,

        /// <summary>
        /// Measures temperature and relative humidity.
        /// </summary>
        Humidity,

        /// <summary>
        /// Tells whether it is wet.
        /// </summary>
        Rain
    }
}
