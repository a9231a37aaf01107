/*
 * Declares the managed COM interop surface for a speech control whose methods take text, text-file
 * and wave-file paths and select voices and output wave formats by index. Callers construct the
 * SpeechRecognition interface; its CoClass attribute makes the runtime create the
 * SpeechRecognitionClass COM object, and every call is forwarded by dispatch id through the
 * _DSpeechRecognition dispinterface. The event provider is built from that same COM object. Its
 * Init looks up a connection point, and Finalize or Dispose unadvises each stored sink cookie and
 * then releases that connection point.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SpeechRecognitionLib {
	#region DSpeechRecognitionEvents_SinkHelper class

	/// <summary>
	/// ClassInterfaceType.None keeps the runtime from generating a class interface for the helper,
	/// and FHidden hides it from type browsers. m_dwCookie stays 0 until a connection is made, and
	/// Finalize passes it to Unadvise.
	/// </summary>
	[ClassInterfaceAttribute(ClassInterfaceType.None)]
	[TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
	public sealed class _DSpeechRecognitionEvents_SinkHelper : SpeechRecognitionLib._DSpeechRecognitionEvents {
		public int m_dwCookie;

		/// <summary>
		/// Being internal, helpers can only be created inside this assembly.
		/// </summary>
		internal _DSpeechRecognitionEvents_SinkHelper() {
			m_dwCookie = 0;
		}
	}

	#endregion

	#region _DSpeechRecognitionEvents_EventProvider class

	internal sealed partial class _DSpeechRecognitionEvents_EventProvider : _DSpeechRecognitionEvents_Event,
	System.IDisposable {
		/// <summary>
		/// Set only by the constructor's cast, which throws InvalidCastException if the object is
		/// not a connection point container.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// Null until Init runs; Finalize unadvises the cookie of each helper in it.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// Null before Init and again after Finalize, which lets Finalize skip teardown on a repeat
		/// call.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		private void Init() {
			// Init builds the events interface id from this byte table and asks the container for
			// the matching connection point.
			System.Guid eventsInterfaceId = new System.Guid(new byte[] { 0xCC, 0x9C, 0x3C, 0x29, 0x96,
			0x4A, 0x8B, 0x44, 0xAB, 0x8A, 0xE7, 0x47,
			0x55, 0x19, 0xA3, 0xD7 });
			// If the container has no such point, the runtime callable wrapper turns the failing
			// HRESULT into a COMException. The sink list then stays null, but Finalize still
			// returns early because m_ConnectionPoint is null too.
			m_ConnectionPointContainer.FindConnectionPoint(ref eventsInterfaceId, out m_ConnectionPoint);
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Only stores the container, so constructing does no COM lookup; nothing is connected
		/// until Init runs.
		/// </summary>
		public _DSpeechRecognitionEvents_EventProvider(object obj) {
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)obj;
		}

		/// <summary>
		/// Unadvises every sink helper and releases the connection point; before Init has run both
		/// are null and it does nothing.
		/// </summary>
		public void Finalize() {
			if (m_ConnectionPoint == null) {
				return;
			}
			// Cookies must be unadvised while the connection point is still held, so this loop
			// runs before the release below.
			foreach (_DSpeechRecognitionEvents_SinkHelper sink in m_aEventSinkHelpers) {
				m_ConnectionPoint.Unadvise(sink.m_dwCookie);
			}
			Marshal.ReleaseComObject(m_ConnectionPoint);
			m_ConnectionPoint = null;
		}

		/// <summary>
		/// Runs the same teardown as Finalize and then asks the GC not to finalize this object; a
		/// second Dispose returns at once.
		/// </summary>
		public void Dispose() {
			Finalize();
			System.GC.SuppressFinalize(this);
		}
	}

	#endregion

	#region SpeechRecognitionClass CoClass

	/// <summary>
	/// ComImport with this Guid makes the runtime create the object by that CLSID.
	/// ComSourceInterfaces names the event source as a string list ending in two nulls. The extern
	/// InternalCall members have no managed body; the runtime forwards each one to the COM object.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FLicensed)]
	[Guid("5CC68366-DA48-4659-B138-62588E82B21E")]
	[ComSourceInterfaces("SpeechRecognitionLib._DSpeechRecognitionEvents\0\0")]
	public class SpeechRecognitionClass : 
		_DSpeechRecognition,
		SpeechRecognition, 
		_DSpeechRecognitionEvents_Event {
		/// <summary>
		/// -552 is the standard dispatch id for an About box.
		/// </summary>
		[DispId(-552), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void AboutBox();

		/// <summary>
		/// The text is marshalled as a BSTR, and the bool result is whatever the control reports.
		/// </summary>
		[DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern bool Speak([MarshalAs(UnmanagedType.BStr)] string strText);

		[DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void InitControl();

		[DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetVoiceCount();

		/// <summary>
		/// The index goes to the control unchecked, so any range check is the control's own; the
		/// name comes back as a BSTR.
		/// </summary>
		[DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetVoiceName(int index);

		[DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void SetSelectedVoice(int index);

		[DispId(6), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern bool SpeakFromText([MarshalAs(UnmanagedType.BStr)] string strTextFile);

		[DispId(7), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern bool SpeakFromWaveFile([MarshalAs(UnmanagedType.BStr)] string strWaveFile);

		[DispId(8), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void Pause();

		[DispId(9), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void Resume();

		/// <summary>
		/// Both arguments are marshalled as separate BSTRs, text first and wave path second.
		/// </summary>
		[DispId(11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern bool SpeakToWave([MarshalAs(UnmanagedType.BStr)] string strText, [MarshalAs(UnmanagedType.BStr)] string strWaveFile);

		[DispId(12), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern bool SpeakFromTextToWave([MarshalAs(UnmanagedType.BStr)] string strTextFile, [MarshalAs(UnmanagedType.BStr)] string strWaveFile);

		[DispId(13), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern int GetOutputWaveFormatCount();

		[DispId(14), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetOutputWaveFormatName(int index);

		[DispId(15), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		public virtual extern void SetSelectedOutputWaveFormat(int index);
	}

	#endregion

	#region _DSpeechRecognition Interface

	/// <summary>
	/// InterfaceIsIDispatch routes each call through IDispatch by DispId, so these ids must stay
	/// equal to the coclass's ids. The SpeechRecognition interface below shares this Guid.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[Guid("97129EBE-6F25-4D48-932E-A8396CC75359")]
	public interface _DSpeechRecognition {
		/// <summary>
		/// PreserveSig here leaves each signature exactly as declared, with no extra HRESULT return
		/// mapping.
		/// </summary>
		[DispId(-552), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void AboutBox();

		[DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool Speak([MarshalAs(UnmanagedType.BStr)] string strText);

		[DispId(2), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void InitControl();

		[DispId(3), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		int GetVoiceCount();

		[DispId(4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetVoiceName(int index);

		[DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void SetSelectedVoice(int index);

		[DispId(6), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool SpeakFromText([MarshalAs(UnmanagedType.BStr)] string strTextFile);

		[DispId(7), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool SpeakFromWaveFile([MarshalAs(UnmanagedType.BStr)] string strWaveFile);

		[DispId(8), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Pause();

		[DispId(9), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void Resume();

		/// <summary>
		/// Takes the same argument order as the coclass's SpeakToWave; both declarations have to
		/// change together.
		/// </summary>
		[DispId(11), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool SpeakToWave([MarshalAs(UnmanagedType.BStr)] string strText, [MarshalAs(UnmanagedType.BStr)] string strWaveFile);

		[DispId(12), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		bool SpeakFromTextToWave([MarshalAs(UnmanagedType.BStr)] string strTextFile, [MarshalAs(UnmanagedType.BStr)] string strWaveFile);

		[DispId(13), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		int GetOutputWaveFormatCount();

		[DispId(14), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetOutputWaveFormatName(int index);

		/// <summary>
		/// Like SetSelectedVoice, this sends the index to the control without any managed-side
		/// check.
		/// </summary>
		[DispId(15), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void SetSelectedOutputWaveFormat(int index);
	}

	#endregion

	#region _DSpeechRecognitionEvents Interface

	/// <summary>
	/// The control's outgoing dispinterface; it has no members, so the control raises no events.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	[Guid("293C9CCC-4A96-448B-AB8A-E7475519A3D7")]
	public interface _DSpeechRecognitionEvents {
	}

	#endregion

	#region _DSpeechRecognitionEvents_Event Interface

	/// <summary>
	/// ComEventInterface joins the source interface to the event provider that connects to it.
	/// </summary>
	[ComEventInterface(typeof(_DSpeechRecognitionEvents), typeof(_DSpeechRecognitionEvents_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _DSpeechRecognitionEvents_Event {
	}

	#endregion

	#region SpeechRecognition CoClass Interface

	/// <summary>
	/// The name callers create the control by; CoClass makes new SpeechRecognition() create a
	/// SpeechRecognitionClass.
	/// </summary>
	[ComImport]
	[CoClass(typeof(SpeechRecognitionClass))]
	[Guid("97129EBE-6F25-4D48-932E-A8396CC75359")]
	public interface SpeechRecognition : _DSpeechRecognition, _DSpeechRecognitionEvents_Event {
	}

	#endregion
}
