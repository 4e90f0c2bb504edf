/*
 * Maps the one-letter status codes in a database column to TordeniaTransportStatusRB values, and
 * maps them back. Both directions first use Validate to reject null input and input of the wrong
 * runtime type, then switch on the value.
 */
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Attributes;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Convertors
{
   /// <summary>
   /// These three codes are the ones the two switches below handle, so a new status has to be added
   /// here and in both switches.
   /// </summary>
   [SboColumnValue("U", "Unknown")]
   [SboColumnValue("N", "Not picked")]
   [SboColumnValue("P", "Picked up")]
   public class TordeniaTransportStatusRBConvertor : ISboBOPropertyColumnConvertor
   {
      public object ConvertColumnToBOProperty(object columnValue)
      {
         // The null check runs first because the type check that follows calls GetType on the
         // value.
         Validate.IsNotNull(columnValue, "columnValue");
         Validate.IsOfType(columnValue.GetType(), "columnValue", typeof(string));

         var statusCode = columnValue as string;
         switch (statusCode)
         {
            case "U": return TordeniaTransportStatusRB.Unknown;
            case "N": return TordeniaTransportStatusRB.NotPickedUp;
            case "P": return TordeniaTransportStatusRB.PickedUp;
            // Any other string reads as Unknown, so a stored "X" comes back as Unknown and is
            // written out as "U" on the next save.
            default: return TordeniaTransportStatusRB.Unknown;
         }
      }

      public object ConvertBOPropertyToColumn(object propertyValue)
      {
         Validate.IsNotNull(propertyValue, "propertyValue");
         Validate.IsOfType(propertyValue.GetType(), "propertyValue", typeof(TordeniaTransportStatusRB));

         TordeniaTransportStatusRB value = (TordeniaTransportStatusRB)propertyValue;
         switch (value)
         {
            case TordeniaTransportStatusRB.Unknown:
               return "U";
            case TordeniaTransportStatusRB.NotPickedUp:
               return "N";
            case TordeniaTransportStatusRB.PickedUp:
               return "P";
            default:
               // An enum value outside the three named members, such as an integer cast to the
               // enum, is written as "U".
               return "U";
         }
      }
   }
}
