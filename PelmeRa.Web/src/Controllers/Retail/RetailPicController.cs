/*
 * Accepts a posted picture for the secondary screen and decodes its bytes to check that it is an
 * image. It saves the picture under a DoubleScreen folder in the application base directory,
 * naming it with a timestamp, the original base name and an extension taken from the detected
 * format. It returns the relative url and echoes the type field.
 */
using System;
using System.Web;
using System.Web.Http;
using Quanerel.Core;
using System.IO;

namespace PelmeRa.Web.Controllers.Retail
{
	/// <summary>
	/// 副屏图片
	/// </summary>
	public class RetailPicController : ApiController
	{

		[HttpPost]
		public object Upload()
		{
			string type = System.Web.HttpContext.Current.Request["type"];
			HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;
			// Only the first uploaded file is handled.
			if (files.Count > 0)
			{
				HttpPostedFile file = files[0];
				byte[] buffer = new byte[file.ContentLength];
				file.InputStream.Read(buffer, 0, file.ContentLength);

				string name = Path.GetFileName(file.FileName);
				// Null means the bytes did not decode as an image, whatever the file name says.
				string extension = GetImageExtension(buffer, Path.GetExtension(name));
				if (extension == null)
				{
					return new
					{
						success = false,
						msg = "请选择图片文件。"
					};
				}

				string folderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DoubleScreen");
				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}

				// The timestamp, down to ten-thousandths of a second, keeps uploads with the same
				// name apart.
				string fileName = $"{DateTime.Now:yyyyMMddHHmmssffff}_{Path.GetFileNameWithoutExtension(name)}{extension}";
				File.WriteAllBytes(Path.Combine(folderPath, fileName), buffer);

				return new
				{
					type = type,
					url = "DoubleScreen\\" + fileName,
					success = true
				};
			}
			else {
				return new
				{
					success = false,
					msg = "请选择文件。"
				};
			}
		}

		/// <summary>
		/// Returns the requested extension if the detected format's decoder lists it, and otherwise
		/// that decoder's first extension in lower case. For example, JPEG data named as PNG gives
		/// ".jpg". Data that is not an image makes FromStream throw ArgumentException, which yields
		/// null.
		/// </summary>
		private static string GetImageExtension(byte[] buffer, string requested)
		{
			try
			{
				using (var stream = new MemoryStream(buffer))
				using (var image = System.Drawing.Image.FromStream(stream))
				{
					foreach (var codec in System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders())
					{
						if (codec.FormatID != image.RawFormat.Guid || string.IsNullOrEmpty(codec.FilenameExtension))
						{
							continue;
						}
						string[] extensions = codec.FilenameExtension.Split(';');
						foreach (string ext in extensions)
						{
							if (string.Equals(ext.Trim().TrimStart('*'), requested, StringComparison.OrdinalIgnoreCase))
							{
								return requested;
							}
						}
						return extensions[0].Trim().TrimStart('*').ToLowerInvariant();
					}
				}
			}
			catch (ArgumentException)
			{
			}
			return null;
		}
	}
}
