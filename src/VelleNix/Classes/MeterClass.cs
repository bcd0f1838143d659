using System;

namespace VelleNix.Classes
{
    /// <summary>
    /// One customer meter of the report's meter grid, from the Meters attribute values as text.
    /// </summary>
    public class MeterClass
    {
        public string CustomerCode { get; set; }

        public string CustomerName { get; set; }

        public string Address { get; set; }

        public string Use { get; set; }

        public string TargetType { get; set; }

        public MeterClass(object pCustomerCode, object pCustomerName, object pAddress, object pUse, object pTargetType)
        {
            this.CustomerCode = Convert.ToString(pCustomerCode);
            this.CustomerName = Convert.ToString(pCustomerName);
            this.Address = Convert.ToString(pAddress);
            this.Use = Convert.ToString(pUse);
            this.TargetType = Convert.ToString(pTargetType);
        }
    }
}
