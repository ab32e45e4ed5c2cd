/*
 * Envelopes that wrap the card-opening request model under a Request member and the result under a
 * Result member for serialization.
 */
using System.Runtime.Serialization;

namespace ElleRio.APP
{
   [DataContract]
   public class OpenVipCardEntityRequest
   {
       [DataMember]
       public OpenVipCardRequestModel Request { get; set; }
   }

   [DataContract]
   public class OpenVipCardResultEntity
   {
       [DataMember]
       public OpenCardResult Result { get; set; }
   }
}
