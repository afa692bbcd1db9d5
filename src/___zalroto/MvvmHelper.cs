using System;
using System.Collections.Generic;

using VideoEditor.Utils;

namespace ___zalroto {
	/// <summary>
	/// пустой аргумент события
	/// </summary>
	public sealed class ReadyEventArgs : EventArgs {
	}

	/// <summary>
	/// пустой аргумент события
	/// </summary>
	public sealed class DoneEventArgs : EventArgs {
	}

	/// <summary>
	/// класс, реализующий Messenger в паттерне MVVM
	/// </summary>
	public sealed class EventHub {
		private static readonly Dictionary<Type, EventHub> hubs = new Dictionary<Type, EventHub>();

		private readonly Dictionary<Type, List<Action<object, EventArgs>>> handlers = new Dictionary<Type, List<Action<object, EventArgs>>>();

		/// <summary>
		/// конструктор
		/// </summary>
		public EventHub() {
		}
	}
}
