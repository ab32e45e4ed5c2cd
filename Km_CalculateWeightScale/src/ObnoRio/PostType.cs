/*
 * Enum offering two posting types: File or Json.
 */
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
namespace Km_CalculateWeightScale.ObnoRio
{
    public enum PostType
    {
        File,
        Json,
    }
}
