namespace VideoEditor.Components.VideoViewer {
	/// <summary>
	/// класс для хранения ключ-значений
	/// </summary>
	/// <typeparam name="T1">первый тип (тип ключа)</typeparam>
	/// <typeparam name="T2">второй тип (тип значения)</typeparam>
	public sealed class KeyValue<T1, T2> {
		/// <summary>
		/// конструктор
		/// </summary>
		public KeyValue(T1 key, T2 value) {
			this.Key = key;
			this.Value = value;
		}

		/// <summary>
		/// получить или установить ключ
		/// </summary>
		public T1 Key {
			get;
			private set;
		}

		/// <summary>
		/// получить или установить значение
		/// </summary>
		public T2 Value {
			get;
			private set;
		}

		public override string ToString() {
			return this.Value.ToString();
		}
	}
}
