/*
 * Extension methods that invoke a delegate only when it is non-null, for custom handler delegates
 * and for the standard EventHandler and PropertyChangedEventHandler. ChangePropertyAndNotify
 * assigns a backing field and raises PropertyChanged only when the new value differs under the
 * default equality comparer. Every method here is marked NoInlining.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace Fentalia
{
	public static class EventTools
	{
		#region new-style schemes

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Notify<TSender, TArgs>(this EventHandler<TSender, TArgs> handler, TSender sender,
			TArgs args)
		{
			// Invoking a null delegate throws, so a handler with no subscribers is skipped.
			// Because the handler arrives as a parameter, it cannot become null between the check
			// and the call.
			if (handler != null)
				handler(sender, args);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Notify(this EventHandlerVoid handler)
		{
			if (handler != null)
				handler();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Notify<TSender>(this EventHandlerSender<TSender> handler, TSender sender)
		{
			if (handler != null)
				handler(sender);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Notify<TArgs>(this EventHandlerArgs<TArgs> handler, TArgs args)
		{
			if (handler != null)
				handler(args);
		}

		#endregion

		#region old-style schemes

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Notify(this EventHandler handler, object sender, EventArgs args)
		{
			if (handler != null)
				handler(sender, args);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Notify(this EventHandler handler, object sender)
		{
			// Passes EventArgs.Empty, so subscribers never receive null args.
			if (handler != null)
				handler(sender, EventArgs.Empty);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Notify<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
		{
			if (handler != null)
				handler(sender, args);
		}


		// extra

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Notify(this PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs args)
		{
			if (handler != null)
				handler(sender, args);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Notify(this PropertyChangedEventHandler handler, object sender, string name)
		{
			// A new PropertyChangedEventArgs is allocated on each call.
			if (handler != null)
				handler(sender, new PropertyChangedEventArgs(name));
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ChangePropertyAndNotify<T>(this PropertyChangedEventHandler handler,
			INotifyPropertyChanged sender, string propertyName, ref T backingStore, T value)
		{
			// Equal values return early without assigning or notifying; for example, setting 5
			// over 5 raises nothing.
			if (EqualityComparer<T>.Default.Equals(backingStore, value))
				return;

			// The field is assigned before the event fires, so handlers read the new value.
			backingStore = value;

			if (handler != null)
				handler(sender, new PropertyChangedEventArgs(propertyName));
		}


		[Conditional("DEBUG")]
		private static void AssertCalledFromPropertySetter(string propertyName)
		{
			var st = new StackTrace();
			StackFrame sf = st.GetFrames()[2];
			MethodBase method = sf.GetMethod();
		}

		#endregion
	}
}
