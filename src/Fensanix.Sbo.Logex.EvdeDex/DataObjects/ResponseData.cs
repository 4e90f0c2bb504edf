/*
 * Data contract for a response that holds rows of untyped values plus a log text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fensanix.Sbo.Logex.EvdeDex.DataObjects
{
    [DataContract]
    public class ResponseData
    {
        [DataMember]
        public List<object[]> data;

        [DataMember]
        public string logtext;
    }
}
