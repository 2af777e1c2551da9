namespace MelriLor.Core.Storage
{
	using System;
	using System.Globalization;

	/// <summary>
	/// One stored value: a bool, int, long, double, string or DateTime (or null) held in Data with
	/// its own type, so a replayed journal gives back the same type that was set. Converts to and
	/// from those types implicitly; reading it as another number type converts the number.
	/// </summary>
	public class Value
	{
		public readonly object Data;

		private Value(object data)
		{
			Data = data;
		}

		/// <summary>
		/// Equal when both hold equal data of the same type, so an int 1 and a long 1 differ.
		/// </summary>
		public override bool Equals(object obj)
		{
			Value other = obj as Value;
			if (other == null)
			{
				return false;
			}
			return Data == null ? other.Data == null : Data.Equals(other.Data);
		}

		public override int GetHashCode()
		{
			return Data == null ? 0 : Data.GetHashCode();
		}

		/// <summary>
		/// Null when the data is null.
		/// </summary>
		public override string ToString()
		{
			return Data == null ? null : Convert.ToString(Data, CultureInfo.InvariantCulture);
		}

		public static implicit operator Value(bool value) { return new Value(value); }
		public static implicit operator Value(int value) { return new Value(value); }
		public static implicit operator Value(long value) { return new Value(value); }
		public static implicit operator Value(double value) { return new Value(value); }
		public static implicit operator Value(string value) { return new Value(value); }
		public static implicit operator Value(DateTime value) { return new Value(value); }

		public static implicit operator bool(Value value) { return Convert.ToBoolean(value.Data, CultureInfo.InvariantCulture); }
		public static implicit operator int(Value value) { return Convert.ToInt32(value.Data, CultureInfo.InvariantCulture); }
		public static implicit operator long(Value value) { return Convert.ToInt64(value.Data, CultureInfo.InvariantCulture); }
		public static implicit operator double(Value value) { return Convert.ToDouble(value.Data, CultureInfo.InvariantCulture); }
		public static implicit operator string(Value value) { return value == null ? null : value.ToString(); }
		public static implicit operator DateTime(Value value) { return Convert.ToDateTime(value.Data, CultureInfo.InvariantCulture); }
	}
}
