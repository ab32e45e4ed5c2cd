/*
 * Gzip-compresses each Web API action response body after the action runs, then marks it as
 * gzip-encoded JSON whatever content type it had before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;

namespace PelmeRa.Web.PosApi.Framework
{
    /// <summary>  
    /// gzip压缩特性
    /// </summary>  
    public class DeflateCompressionAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// A null response passes through untouched, while null or empty content still becomes a
        /// compressed empty stream.
        /// </summary>
        public override void OnActionExecuted(HttpActionExecutedContext actContext)
        {
            if (actContext.Response == null)
            {
                base.OnActionExecuted(actContext);
                return;
            }
            var content = actContext.Response.Content;
            // Reads the whole body synchronously by blocking on the read task.
            byte[] bodyBytes = content != null ? content.ReadAsByteArrayAsync().Result ?? new byte[0] : new byte[0];
            var zlibbedContent = Compress(bodyBytes);
            actContext.Response.Content = new ByteArrayContent(zlibbedContent);
            // Content-Type takes only one value, so any existing one is removed before
            // application/json is added.
            actContext.Response.Content.Headers.Remove("Content-Type");
            actContext.Response.Content.Headers.Add("Content-encoding", "gzip");
            actContext.Response.Content.Headers.Add("Content-Type", "application/json");
            base.OnActionExecuted(actContext);
        }
        public byte[] Compress(byte[] inputBytes)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                using (GZipStream zipStream = new GZipStream(outStream, CompressionMode.Compress, true))
                {
                    zipStream.Write(inputBytes, 0, inputBytes.Length);
                    // Closing writes the final gzip block and trailer, and leaveOpen keeps
                    // outStream available for ToArray.
                    zipStream.Close(); //Don't forget to close this stream  
                    return outStream.ToArray();
                }
            }

        }
    }
}
