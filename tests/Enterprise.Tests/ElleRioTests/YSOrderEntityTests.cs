/*
 * Writes a YSOrderEntity with the DataContractSerializer into a MemoryStream, reads it back from
 * the same stream, and checks that shippingType survives the round trip.
 */
using System.IO;
using System.Runtime.Serialization;
using ElleRio.Sheet;
using Xunit;

namespace Enterprise.Tests.ElleRioTests
{
    public class YSOrderEntityTests
    {
        [Fact]
        public void DataContractRoundTripKeepsTheDeliveryMethod()
        {
            var serializer = new DataContractSerializer(typeof(YSOrderEntity));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, new YSOrderEntity { orderId = "A1", shippingType = 2 });
                // Rewinds to the start; without it ReadObject would begin at the end of the
                // written data and find nothing to read.
                stream.Position = 0;
                Assert.Equal(2, ((YSOrderEntity)serializer.ReadObject(stream)).shippingType);
            }
        }
    }
}
