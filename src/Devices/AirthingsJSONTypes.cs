/*
 * Plain data classes that mirror the JSON bodies from the cloud account's service: a token reply,
 * account and device lists, and the latest-sensor-values response with its per-device samples and
 * readings. Each class has a parameterless constructor plus get/set properties whose names follow
 * the JSON field spelling, such as access_token and serialNumber. No field has an initializer, so
 * anything missing from a body stays null, and numeric fields that may be absent are nullable.
 * Callers such as AirthingsSensor.apply turn null lists into empty ones and skip readings without
 * a value.
 */
using System.Collections.Generic;

namespace SOLNOTEC.Devices
{
    /// <summary>
    /// Token response.
    /// </summary>
    public class AirthingsJSONToken
    {
        /// <summary>
        /// The token reply carries either an access_token with its lifetime or an error text, and
        /// either string is null when its field is absent.
        /// </summary>
        private string access_tokenPriv;
        /// <summary>
        /// expires_in is nullable so a reply without a lifetime can be told apart from one whose
        /// lifetime is 0.
        /// </summary>
        private int? expires_inPriv;
        private string errorPriv;

        /// <summary>
        /// Initializes a new instance of the <see cref="AirthingsJSONToken"/> class.
        /// </summary>
        public AirthingsJSONToken()
        {
        }

        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        public string access_token
        {
            get { return access_tokenPriv; }
            set { access_tokenPriv = value; }
        }

        /// <summary>
        /// Gets or sets the expires in.
        /// </summary>
        public int? expires_in
        {
            get { return expires_inPriv; }
            set { expires_inPriv = value; }
        }

        /// <summary>
        /// Gets or sets the error details returned by the service.
        /// </summary>
        public string error
        {
            get { return errorPriv; }
            set { errorPriv = value; }
        }
    }

    /// <summary>
    /// Account row
    /// </summary>
    public class AirthingsJSONAccount
    {
        /// <summary>
        /// An account row holds only an id and a display name, and both stay null if the body omits
        /// them.
        /// </summary>
        private string idPriv;
        private string namePriv;

        /// <summary>
        /// Initializes a new instance of the <see cref="AirthingsJSONAccount"/> class.
        /// </summary>
        public AirthingsJSONAccount()
        {
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string id
        {
            get { return idPriv; }
            set { idPriv = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string name
        {
            get { return namePriv; }
            set { namePriv = value; }
        }
    }

    /// <summary>
    /// Account collection.
    /// </summary>
    public class AirthingsJSONAccounts
    {
        /// <summary>
        /// accounts stays null, not empty, when the body has no accounts field, so check it before
        /// iterating.
        /// </summary>
        private List<AirthingsJSONAccount> accountsPriv;

        /// <summary>
        /// Accounts.
        /// </summary>
        public AirthingsJSONAccounts()
        {
        }

        /// <summary>
        /// Gets or sets the accounts.
        /// </summary>
        public List<AirthingsJSONAccount> accounts
        {
            get { return accountsPriv; }
            set { accountsPriv = value; }
        }
    }

    /// <summary>
    /// Account device row
    /// </summary>
    public class AirthingsJSONDevice
    {
        private string serialNumberPriv;
        private string namePriv;
        private string typePriv;
        private string productNamePriv;
        /// <summary>
        /// home is copied by AirthingsSensor.apply, which replaces null with empty text.
        /// </summary>
        private string homePriv;
        /// <summary>
        /// sensors lists the sensor type names a device supports. AirthingsSensor.apply treats null
        /// as an empty list, flags each known name such as temp or co2, and ignores names it does
        /// not know.
        /// </summary>
        private List<string> sensorsPriv;

        /// <summary>
        /// Initializes a new instance of the <see cref="AirthingsJSONDevice"/> class.
        /// </summary>
        public AirthingsJSONDevice()
        {
        }

        /// <summary>
        /// Gets or sets the serial Number.
        /// </summary>
        public string serialNumber
        {
            get { return serialNumberPriv; }
            set { serialNumberPriv = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string name
        {
            get { return namePriv; }
            set { namePriv = value; }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public string type
        {
            get { return typePriv; }
            set { typePriv = value; }
        }

        /// <summary>
        /// Gets or sets the product Name.
        /// </summary>
        public string productName
        {
            get { return productNamePriv; }
            set { productNamePriv = value; }
        }

        /// <summary>
        /// Gets or sets the home.
        /// </summary>
        public string home
        {
            get { return homePriv; }
            set { homePriv = value; }
        }

        /// <summary>
        /// Gets or sets the sensors.
        /// </summary>
        public List<string> sensors
        {
            get { return sensorsPriv; }
            set { sensorsPriv = value; }
        }
    }

    /// <summary>
    /// Account device collection.
    /// </summary>
    public class AirthingsJSONDevices
    {
        /// <summary>
        /// devices stays null when the body omits it.
        /// </summary>
        private List<AirthingsJSONDevice> devicesPriv;

        /// <summary>
        /// Devices.
        /// </summary>
        public AirthingsJSONDevices()
        {
        }

        /// <summary>
        /// Gets or sets the devices.
        /// </summary>
        public List<AirthingsJSONDevice> devices
        {
            get { return devicesPriv; }
            set { devicesPriv = value; }
        }
    }

        /// <summary>
    /// Individual sensor reading inside a latest-sensor-values row.
    /// </summary>
    public class AirthingsJSONReading
    {
        private string sensorTypePriv;
        /// <summary>
        /// value is nullable because a reading may arrive without a number. AirthingsSensor.apply
        /// skips such readings, so they neither set a value nor mark their type as present.
        /// </summary>
        private double? valuePriv;
        /// <summary>
        /// unit is passed on with null replaced by empty text, and for the radon reading it decides
        /// whether the value is scaled.
        /// </summary>
        private string unitPriv;

        /// <summary>
        /// Initializes a new instance of the <see cref="AirthingsJSONReading"/> class.
        /// </summary>
        public AirthingsJSONReading()
        {
        }

        /// <summary>
        /// Gets or sets the sensorType.
        /// </summary>
        public string sensorType
        {
            get { return sensorTypePriv; }
            set { sensorTypePriv = value; }
        }

        /// <summary>
        /// Gets or sets the numeric reading value.
        /// </summary>
        public double? value
        {
            get { return valuePriv; }
            set { valuePriv = value; }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        public string unit
        {
            get { return unitPriv; }
            set { unitPriv = value; }
        }
    }

    /// <summary>
    /// Top-level entry in the latest-sensor-values response.
    /// </summary>
    public class AirthingsJSONSample
    {
        private string serialNumberPriv;
        /// <summary>
        /// sensors holds the readings for one serial number, and a null list is handled as empty.
        /// </summary>
        private List<AirthingsJSONReading> sensorsPriv;
        /// <summary>
        /// When batteryPercentage is absent, the device's battery state is left unchanged; when
        /// present, it is clamped to 0–100 and rounded.
        /// </summary>
        private double? batteryPercentagePriv;
        /// <summary>
        /// Both times are kept as raw text. AirthingsSensor.apply uses recorded whenever it is
        /// non-null, even if empty, and falls back to recordedAt only when recorded is null.
        /// </summary>
        private string recordedPriv;
        private string recordedAtPriv;

        /// <summary>
        /// Initializes a new instance of the <see cref="AirthingsJSONSample"/> class.
        /// </summary>
        public AirthingsJSONSample()
        {
        }

        /// <summary>
        /// Gets or sets the serialNumber.
        /// </summary>
        public string serialNumber
        {
            get { return serialNumberPriv; }
            set { serialNumberPriv = value; }
        }

        /// <summary>
        /// Gets or sets the sensors.
        /// </summary>
        public List<AirthingsJSONReading> sensors
        {
            get { return sensorsPriv; }
            set { sensorsPriv = value; }
        }

        /// <summary>
        /// Gets or sets the battery Percentage.
        /// </summary>
        public double? batteryPercentage
        {
            get { return batteryPercentagePriv; }
            set { batteryPercentagePriv = value; }
        }

        /// <summary>
        /// Gets or sets the recorded.
        /// </summary>
        public string recorded
        {
            get { return recordedPriv; }
            set { recordedPriv = value; }
        }

        /// <summary>
        /// Gets or sets the recorded At.
        /// </summary>
        public string recordedAt
        {
            get { return recordedAtPriv; }
            set { recordedAtPriv = value; }
        }
    }

    /// <summary>
    /// Wrapper for the latest-sensor-values response body.
    /// </summary>
    public class AirthingsJSONSensors
    {
        /// <summary>
        /// results stays null when the body omits it.
        /// </summary>
        private List<AirthingsJSONSample> resultsPriv;
        /// <summary>
        /// hasNext is nullable, so a body without the field leaves it null rather than false.
        /// </summary>
        private bool? hasNextPriv;

        /// <summary>
        /// Initializes a new instance of the <see cref="AirthingsJSONSensors"/> class.
        /// </summary>
        public AirthingsJSONSensors()
        {
        }

        /// <summary>
        /// Gets or sets the results.
        /// </summary>
        public List<AirthingsJSONSample> results
        {
            get { return resultsPriv; }
            set { resultsPriv = value; }
        }

        /// <summary>
        /// Gets or sets the has Next.
        /// </summary>
        public bool? hasNext
        {
            get { return hasNextPriv; }
            set { hasNextPriv = value; }
        }
    }

}
