/*
 * Holds one skin layout row for storage. Scripts are kept as strings and exposed as UTF-8 byte
 * properties. The image and C-script lists are stored as BinaryFormatter blobs: each byte getter
 * serializes its list as an array. Each setter deserializes through a binder that admits only
 * ImageItem, CScriptItem, string and byte types, and falls back to an empty list.
 */
using DatabaseInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace CynoRel
{
	public class SkinLayout : IDataRow
	{
		#region SQL Items 

		#region ID - PRIMARY KEY
		/// <summary> PRIMARY KEY </summary>
		[Description("PRIMARY KEY")]
		[DisplayName("ID")]
		public int ID { get; set; } = -1;
		#endregion
		#region Name

		/// <summary>Name of the layout</summary>
		[Description("Name")]
		public string Name { get; set; } = string.Empty;
		#endregion

		#region TextScript
		/// <summary>Text script</summary>
		[Description("Text Script")]
		public string TextScript { get; set; } = string.Empty;
		#endregion

		#region WPFBytes
		/// <summary>WPF script as UTF-8 bytes</summary>
		[Description("WPF Bytes")]
		public byte[] WPFBytes
		{
			get
			{
				// Encodes WPFScript on every read, and the setter decodes into it, so both
				// properties share one stored value.
				return Encoding.UTF8.GetBytes(WPFScript);
			}

			set
			{
				WPFScript = Encoding.UTF8.GetString(value);
			}
		}

		public string WPFScript { get; set; } = string.Empty;
		#endregion

		#region ClassName

		/// <summary>Name of class</summary>
		[Description("Class Name")]
		public string ClassName { get; set; } = string.Empty;

		#endregion

		#region CSharpBytes
		/// <summary>C# script as UTF-8 bytes</summary>
		[Description("C# Bytes")]
		public byte[] CSharpBytes
		{
			get
			{
				return Encoding.UTF8.GetBytes(CSharpScript);
			}

			set
			{
				CSharpScript = Encoding.UTF8.GetString(value);
			}
		}
		public string CSharpScript { get; set; } = string.Empty;
		#endregion
		#endregion
		#region Images
		/// <summary>Image collection</summary>
		[DisplayName("Image Collection")]
		public byte[] ImageBytes
		{
			get
			{
				// A null ImageItems list gives a zero-length array, because ObjectToByteArray
				// returns empty for null.
				return ObjectToByteArray(ImageItems?.ToArray());
			}

			set
			{
				var images = ByteArrayToObject<ImageItem[]>(value);
				// An empty, null or unreadable blob makes ByteArrayToObject return null, so this
				// setter always leaves a non-null list.
				ImageItems = images == null ? new List<ImageItem>() : new List<ImageItem>(images);
			}
		}
		public List<ImageItem> ImageItems { get; set; } = new List<ImageItem>();
		#endregion

		#region CS Script
		/// <summary>C SCRIPT CODE</summary>
		[DisplayName("Script Collection")]
		public byte[] CScriptBytes
		{
			get
			{
				return ObjectToByteArray(CScriptItems?.ToArray());
			}

			set
			{
				var cScripts = ByteArrayToObject<CScriptItem[]>(value);
				CScriptItems = cScripts == null ? new List<CScriptItem>() : new List<CScriptItem>(cScripts);
			}
		}
		public List<CScriptItem> CScriptItems { get; set; } = new List<CScriptItem>();
		#endregion
		/// <summary>Method to convert our object to byte array.</summary>
		public static byte[] ObjectToByteArray(object obj)
		{
			if (obj != null)
			{
				// If serialization throws, control falls through to the empty array below, the
				// same result as a null input.
				try
				{
					var bf = new BinaryFormatter();
					using (var ms = new MemoryStream())
					{
						bf.Serialize(ms, obj);
						return ms?.ToArray() ?? new byte[0];
					}
				}
				catch (Exception)
				{
				}
			}
			return new byte[0];
		}

		/// <summary>Method to convert our byte array to object.</summary>
		public static T ByteArrayToObject<T>(byte[] arrBytes) where T : class
		{
			var value = default(T);
			// Null or zero-length input skips deserialization, and default(T) is null because T is
			// a class.
			if (arrBytes != null && arrBytes.Length > 0)
			{
				try
				{
					using (var memStream = new MemoryStream())
					{
						var binForm = new BinaryFormatter();
						binForm.Binder = new SkinItemBinder();
						// The bytes are copied in and the position is rewound to 0, since
						// Deserialize reads from the current position.
						memStream.Write(arrBytes, 0, arrBytes.Length);
						memStream.Seek(0, SeekOrigin.Begin);
						// A binder rejection or a cast to the wrong T throws inside the try, so
						// the method returns null.
						value = (T)binForm.Deserialize(memStream);
					}
				}
				catch (Exception)
				{
				}
			}

			return value;
		}

		/// <summary>Restricts deserialization to the stored item types.</summary>
		private sealed class SkinItemBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// For an array name such as ImageItem[], the element type is checked, so single
				// items and arrays of allowed types both pass. A name that does not resolve gives
				// null and is rejected.
				var type = Type.GetType(typeName + ", " + assemblyName);
				var elementType = type != null && type.IsArray ? type.GetElementType() : type;
				if (elementType != null &&
					(elementType == typeof(ImageItem) || elementType == typeof(CScriptItem) ||
					 elementType == typeof(string) || elementType == typeof(byte)))
				{
					return type;
				}
				throw new SerializationException("Type not allowed: " + typeName);
			}
		}
	}

	/// <summary>
	/// Serializable because SkinLayout stores arrays of it through BinaryFormatter in ImageBytes.
	/// </summary>
	[Serializable]
	public class ImageItem
	{
		public ImageItem(string name, byte[] image)
		{
			Name = name;
			ImageBytes = image;
		}
		public string Name { get; set; }
		public byte[] ImageBytes { get; set; }
	}

	/// <summary>
	/// Serializable for the same reason, through CScriptBytes.
	/// </summary>
	[Serializable]
	public class CScriptItem
	{
		public CScriptItem(string name, string cScript)
		{
			Name = name;
			CScript = cScript;
		}
		public string Name { get; set; }
		public string CScript { get; set; }
	}
}
