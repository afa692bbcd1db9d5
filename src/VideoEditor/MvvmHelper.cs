using System;
using System.Collections.Generic;


namespace VideoEditor {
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
	/// пустой аргумент события
	/// </summary>
	public sealed class ActionManagerArgs : EventArgs {
	}

	/// <summary>
	/// пустой аргумент события
	/// </summary>
	public sealed class MainCommandsEventArgs : EventArgs {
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

		/// <summary>
		/// the hub shared by every component, so that events reach all subscribers
		/// </summary>
		public static EventHub Default {
			get {
				lock (hubs) {
					EventHub hub;
					if (!hubs.TryGetValue(typeof(EventHub), out hub)) {
						hub = new EventHub();
						hubs.Add(typeof(EventHub), hub);
					}
					return hub;
				}
			}
		}

		/// <summary>
		/// subscribes the handler to the event named by its handler type
		/// </summary>
		public void AddHandler(Type eventType, Action<object, EventArgs> handler) {
			lock (handlers) {
				List<Action<object, EventArgs>> list;
				if (!handlers.TryGetValue(eventType, out list)) {
					list = new List<Action<object, EventArgs>>();
					handlers.Add(eventType, list);
				}
				list.Add(handler);
			}
		}

		public void RemoveHandler(Type eventType, Action<object, EventArgs> handler) {
			lock (handlers) {
				List<Action<object, EventArgs>> list;
				if (handlers.TryGetValue(eventType, out list))
					list.Remove(handler);
			}
		}

		/// <summary>
		/// removes every handler of the event
		/// </summary>
		public void RemoveHandler(Type eventType) {
			lock (handlers)
				handlers.Remove(eventType);
		}

		/// <summary>
		/// calls every handler of the event in the order of subscription
		/// </summary>
		public void RaiseEvent(Type eventType, object sender, EventArgs args) {
			Action<object, EventArgs>[] list;
			lock (handlers) {
				List<Action<object, EventArgs>> subscribed;
				if (!handlers.TryGetValue(eventType, out subscribed))
					return;
				list = subscribed.ToArray();
			}
			foreach (var handler in list)
				handler(sender, args);
		}
	}
}
