/*
 * Declares a COM interop view of the Windows Script Host shortcut object. Through it, managed code
 * can read the shortcut's full path, read or write its description and target, and then persist it
 * with Save. Each member is dispatched by its DispId, and strings cross the boundary as BSTRs.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace IWshRuntimeLibrary
{
	/// <summary>
	/// TypeIdentifier marks this as an embedded interop type, so it is matched to the COM interface
	/// by its Guid rather than by the identity of an interop assembly.
	/// </summary>
	[DefaultMember("FullName")]
	[ComImport]
	[Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
	[TypeIdentifier]
	public interface IWshShortcut
	{
		/// <summary>
		/// Read-only path of the shortcut file, also the interface's default member.
		/// </summary>
		[DispId(0)]
		string FullName
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(1001)]
		string Description
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1001)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1001)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(1005)]
		string TargetPath
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1005)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1005)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// Writes the shortcut with the properties set so far; property changes made without this
		/// call are not persisted.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2001)]
		void Save();
	}
}
