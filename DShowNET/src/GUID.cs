/*
 * Exposes a shared static read-only Guid built from fixed component values.
 */
using System;
using System.Runtime.InteropServices;

namespace DShowNET
{
	[ComVisible(false)]
	public class GUID
	{
		public static readonly Guid TIME_FORMAT_BYTE = new Guid(0x7b785574, 0x8c82, 0x11cf, 0xbc, 0x0c, 0x00, 0xaa, 0x00, 0xac, 0x74, 0xf6); // byte

		/// <summary>
		/// Empty; the Guid is static, so reading it needs no instance.
		/// </summary>
		public GUID()
		{
		}
	}
}
