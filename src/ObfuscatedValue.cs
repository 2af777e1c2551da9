using System;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;


/// <summary>
/// Base for the typed wrappers. The value is kept XOR-masked in memory and decoded only when read;
/// each subclass passes the Type that Get uses to choose a reader.
/// </summary>
[System.Serializable]
public abstract class ObfuscatedValue
{
	[SerializeField]
	private XorObfuscatedValue m_value;
	[SerializeField]
	public Type m_type;

	MemoryStream m_memoryStream;
	BinaryReader m_reader;

	/// <summary>
	/// The reader wraps the array that m_value.Value returns here. That getter builds a new decoded
	/// array on every call, so this stream holds its own copy taken at construction.
	/// </summary>
	public ObfuscatedValue(Type type, byte[] value)
	{
		m_type = type;
		m_value = new XorObfuscatedValue(value);
		m_memoryStream = new MemoryStream(m_value.Value);
		m_reader = new BinaryReader(m_memoryStream);
	}

	public Type GetContainedType()
	{
		return m_type;
	}

	/// <summary>
	/// Seeks back to 0 before each read, so repeated calls always decode from the first byte.
	/// Returns null for any type not listed below.
	/// </summary>
	protected object Get()
	{
		m_reader.BaseStream.Seek(0, SeekOrigin.Begin);

		if (m_type == typeof(bool))
		{
			return m_reader.ReadBoolean();
		}
		else if (m_type == typeof(byte))
		{
			return m_reader.ReadByte();
		}
		else if (m_type == typeof(char))
		{
			return m_reader.ReadChar();
		}
		else if (m_type == typeof(int))
		{
			return m_reader.ReadInt32();
		}
		else if (m_type == typeof(long))
		{
			return m_reader.ReadInt64();
		}
		else if (m_type == typeof(float))
		{
			return m_reader.ReadSingle();
		}
		else if (m_type == typeof(double))
		{
			return m_reader.ReadDouble();
		}

		return null;
	}

	/// <summary>
	/// Stores the new bytes under a fresh random mask through the Value setter.
	/// </summary>
	protected void Set(byte[] value)
	{
		m_value.Value = value;
	}

	/// <summary>
	/// Compares decoded values, so two wrappers with different masks but equal contents are equal.
	/// Any other object is compared with the boxed decoded value.
	/// </summary>
	public override bool Equals(object other)
	{
		ObfuscatedValue o = other as ObfuscatedValue;
		if (o != null)
		{
			return Get().Equals(o.Get());
		}

		return Get().Equals(other);
	}

	/// <summary>
	/// Hashes the decoded value, to stay consistent with Equals.
	/// </summary>
	public override int GetHashCode()
	{
		return Get().GetHashCode();
	}

	public override string ToString()
	{
		return Get().ToString();
	}

	/// <summary>
	/// For internal use only.
	/// </summary>
	[System.Serializable]
	private class XorObfuscatedValue
	{
		[SerializeField]
		private XorObfuscatedValue.ByteArray m_value;
		[SerializeField]
		private XorObfuscatedValue.ByteArray m_mask;

		/// <summary>
		/// The mask is first created zeroed at the value's length. Assigning Value then fills it
		/// with random bytes and replaces m_value with the masked bytes.
		/// </summary>
		public XorObfuscatedValue(byte[] v)
		{
			m_mask = new XorObfuscatedValue.ByteArray(v.Length);
			m_value = new XorObfuscatedValue.ByteArray(v);
			Value = m_value.GetBuffer();
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[System.Serializable]
		private class ByteArray
		{
			[SerializeField]
			private byte[] m_buffer;

			public ByteArray(int length)
			{
				m_buffer = new byte[length];
			}

			public ByteArray(byte[] buffer)
			{
				m_buffer = buffer;
			}

			public XorObfuscatedValue.ByteArray And(XorObfuscatedValue.ByteArray other)
			{
				// Works only over the shorter of the two arrays, and the result has that length.
				int length = System.Math.Min(m_buffer.Length, other.m_buffer.Length);
				XorObfuscatedValue.ByteArray result = new XorObfuscatedValue.ByteArray(length);

				for (int i = 0; i < length; i++)
				{
					result[i] = (byte)(this.m_buffer[i] & other[i]);
				}

				return result;
			}

			public XorObfuscatedValue.ByteArray Or(XorObfuscatedValue.ByteArray other)
			{
				int length = System.Math.Min(m_buffer.Length, other.m_buffer.Length);
				XorObfuscatedValue.ByteArray result = new XorObfuscatedValue.ByteArray(length);

				for (int i = 0; i < length; i++)
				{
					result[i] = (byte)(this.m_buffer[i] | other[i]);
				}

				return result;
			}

			public XorObfuscatedValue.ByteArray Xor(XorObfuscatedValue.ByteArray other)
			{
				int length = System.Math.Min(m_buffer.Length, other.m_buffer.Length);
				XorObfuscatedValue.ByteArray result = new XorObfuscatedValue.ByteArray(length);

				for (int i = 0; i < length; i++)
				{
					result[i] = (byte)(this.m_buffer[i] ^ other[i]);
				}

				return result;
			}

			public XorObfuscatedValue.ByteArray Not()
			{
				XorObfuscatedValue.ByteArray result = new XorObfuscatedValue.ByteArray(m_buffer.Length);

				for (int i = 0; i < m_buffer.Length; i++)
				{
					result[i] = (byte)~this.m_buffer[i];
				}
				
				return result;
			}

			public byte this[int index]
			{
				get
				{
					return this.m_buffer[index];
				}
				set
				{
					this.m_buffer[index] = value;
				}
			}

			public byte[] GetBuffer()
			{
				return this.m_buffer;
			}
		}

		/// <summary>
		/// One generator is shared by every instance.
		/// </summary>
		private static RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();

		public byte[] Value
		{
			get
			{
				// Decodes by XOR with the mask. The plain bytes are never stored, and each read
				// returns a new array.
				return this.m_value.Xor(this.m_mask).GetBuffer();
			}
			set
			{
				// Non-zero mask bytes mean every stored byte differs from its plain byte. Example:
				// plain 0x05 with mask 0x3C is stored as 0x39, and 0x39 ^ 0x3C gives 0x05.
				random.GetNonZeroBytes(this.m_mask.GetBuffer());
				this.m_value = new XorObfuscatedValue.ByteArray(value).Xor(this.m_mask);
			}
		}
	}
}


/// <summary>
/// Boolean value wrapper to prevent static analysis tools finding the value in binary.
/// </summary>
[System.Serializable]
public class ObfuscatedBool : ObfuscatedValue
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ObfuscatedBool"/> class.
	/// </summary>
	/// <param name="v">The boolean value to obscure.</param>
	public ObfuscatedBool(bool v) : base(typeof(bool), BitConverter.GetBytes(v)) {}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current boolean.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current boolean.</returns>
	public override string ToString()
	{
		return ((bool)this).ToString();
	}

	/// <summary>
	/// Converts an instance to a boolean value.
	/// </summary>
	/// <param name="v">A <see cref="ObfuscatedBool"/> instance to convert.</param>
	/// <returns>The boolean value.</returns>
	public static implicit operator bool(ObfuscatedBool v)
	{
		return (bool) v.Get();
	}

	/// <summary>
	/// Converts a boolean value into an instance.
	/// </summary>
	/// <param name="v">The value to store inside an instance.</param>
	/// <returns>The <see cref="ObfuscatedBool"/> instance containing this value.</returns>
	public static implicit operator ObfuscatedBool(bool v)
	{
		return new ObfuscatedBool(v);
	}
}


/// <summary>
/// Byte value wrapper to prevent static analysis tools finding the value in binary.
/// </summary>
[System.Serializable]
public class ObfuscatedByte : ObfuscatedValue
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ObfuscatedByte"/> class.
	/// </summary>
	/// <param name="v">The byte value to obscure.</param>
	public ObfuscatedByte(byte v) : base(typeof(byte), BitConverter.GetBytes((short)v)) {}
	 /// <summary>
	/// Returns a <see cref="System.String"/> that represents the current byte.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current byte.</returns>
	public override string ToString()
	{
		return ((byte)this).ToString();
	}

	/// <summary>
	/// Converts the numeric value of the current <see cref="T:System.Byte"/> object to its
	/// equivalent string representation, using the specified format.
	/// </summary>
	/// <param name="format">Format.</param>
	/// <returns>A <see cref="T:System.String"/>.</returns>
	public string ToString(string format)
	{
		return ((byte)this).ToString(format);
	}
	/// <summary>
	/// Converts an instance to a byte value.
	/// </summary>
	/// <param name="v">A <see cref="ObfuscatedByte"/> instance to convert.</param>
	/// <returns>The byte value.</returns>
	public static implicit operator byte(ObfuscatedByte v)
	{
		return (byte) v.Get();
	}

	/// <summary>
	/// Converts a byte value into an instance.
	/// </summary>
	/// <param name="v">The value to store inside an instance.</param>
	/// <returns>The <see cref="ObfuscatedByte"/> instance containing this value.</returns>
	public static implicit operator ObfuscatedByte(byte v)
	{
		return new ObfuscatedByte(v);
	}
}


/// <summary>
/// Character value wrapper to prevent static analysis tools finding the value in binary.
/// </summary>
[System.Serializable]
public class ObfuscatedChar : ObfuscatedValue
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ObfuscatedChar"/> class.
	/// </summary>
	/// <param name="v">The Char value to obscure.</param>
	public ObfuscatedChar(char v) : base(typeof(char), BitConverter.GetBytes(v)) {}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current Char.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current Char.</returns>
	public override string ToString()
	{
		return ((char)this).ToString();
	}

	/// <summary>
	/// Converts an instance to a Char value.
	/// </summary>
	/// <param name="v">A <see cref="ObfuscatedChar"/> instance to convert.</param>
	/// <returns>The Char value.</returns>
	public static implicit operator char(ObfuscatedChar v)
	{
		return (char) v.Get();
	}

	/// <summary>
	/// Converts a Char value into an instance.
	/// </summary>
	/// <param name="v">The value to store inside an instance.</param>
	/// <returns>The <see cref="ObfuscatedChar"/> instance containing this value.</returns>
	public static implicit operator ObfuscatedChar(char v)
	{
		return new ObfuscatedChar(v);
	}
}


/// <summary>
/// Integer value wrapper to prevent static analysis tools finding the value in binary.
/// </summary>
[System.Serializable]
public class ObfuscatedInt : ObfuscatedValue
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ObfuscatedInt"/> class.
	/// </summary>
	/// <param name="v">The integer value to obscure.</param>
	public ObfuscatedInt(int v) : base(typeof(int), BitConverter.GetBytes(v)) {}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current integer.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current integer.</returns>
	public override string ToString()
	{
		return ((int)this).ToString();
	}

	/// <summary>
	/// Converts the numeric value of the current <see cref="T:System.Int32"/> object to its
	/// equivalent string representation, using the specified format.
	/// </summary>
	/// <param name="format">Format.</param>
	/// <returns>A <see cref="T:System.String"/>.</returns>
	public string ToString(string format)
	{
		return ((int)this).ToString(format);
	}

	/// <summary>
	/// Converts an instance to a integer value.
	/// </summary>
	/// <param name="v">A <see cref="ObfuscatedInt"/> instance to convert.</param>
	/// <returns>The integer value.</returns>
	public static implicit operator int(ObfuscatedInt v)
	{
		return (int) v.Get();
	}

	/// <summary>
	/// Converts a integer value into an instance.
	/// </summary>
	/// <param name="v">The value to store inside an instance.</param>
	/// <returns>The <see cref="ObfuscatedInt"/> instance containing this value.</returns>
	public static implicit operator ObfuscatedInt(int v)
	{
		return new ObfuscatedInt(v);
	}
}


/// <summary>
/// Float value wrapper to prevent static analysis tools finding the value in binary.
/// </summary>
[System.Serializable]
public class ObfuscatedFloat : ObfuscatedValue
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ObfuscatedFloat"/> class.
	/// </summary>
	/// <param name="v">The float value to obscure.</param>
	public ObfuscatedFloat(float v) : base(typeof(float), BitConverter.GetBytes(v)) {}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current float.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current float.</returns>
	public override string ToString()
	{
		return ((float)this).ToString();
	}


	/// <summary>
	/// Converts the numeric value of the current <see cref="T:System.Single"/> object to its
	/// equivalent string representation, using the specified format.
	/// </summary>
	/// <param name="format">Format.</param>
	/// <returns>A <see cref="T:System.String"/>.</returns>
	public string ToString(string format)
	{
		return ((float)this).ToString(format);
	}

	/// <summary>
	/// Converts an instance to a float value.
	/// </summary>
	/// <param name="v">A <see cref="ObfuscatedFloat"/> instance to convert.</param>
	/// <returns>The float value.</returns>
	public static implicit operator float(ObfuscatedFloat v)
	{
		return (float) v.Get();
	}

	/// <summary>
	/// Converts a float value into an instance.
	/// </summary>
	/// <param name="v">The value to store inside an instance.</param>
	/// <returns>The <see cref="ObfuscatedFloat"/> instance containing this value.</returns>
	public static implicit operator ObfuscatedFloat(float v)
	{
		return new ObfuscatedFloat(v);
	}
}


/// <summary>
/// Double value wrapper to prevent static analysis tools finding the value in binary.
/// </summary>
[System.Serializable]
public class ObfuscatedDouble : ObfuscatedValue
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ObfuscatedDouble"/> class.
	/// </summary>
	/// <param name="v">The double value to obscure.</param>
	public ObfuscatedDouble(double v) : base(typeof(double), BitConverter.GetBytes(v)) {}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current double.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current double.</returns>
	public override string ToString()
	{
		return ((double)this).ToString();
	}

	/// <summary>
	/// Converts the numeric value of the current <see cref="T:System.Double"/> object to its
	/// equivalent string representation, using the specified format.
	/// </summary>
	/// <param name="format">Format.</param>
	/// <returns>A <see cref="T:System.String"/>.</returns>
	public string ToString(string format)
	{
		return ((double)this).ToString(format);
	}

	/// <summary>
	/// Converts an instance to a double value.
	/// </summary>
	/// <param name="v">A <see cref="ObfuscatedDouble"/> instance to convert.</param>
	/// <returns>The double value.</returns>
	public static implicit operator double(ObfuscatedDouble v)
	{
		return (double) v.Get();
	}

	/// <summary>
	/// Converts a double value into an instance.
	/// </summary>
	/// <param name="v">The value to store inside an instance.</param>
	/// <returns>The <see cref="ObfuscatedDouble"/> instance containing this value.</returns>
	public static implicit operator ObfuscatedDouble(double v)
	{
		return new ObfuscatedDouble(v);
	}
}


/// <summary>
/// Long value wrapper to prevent static analysis tools finding the value in binary.
/// </summary>
[System.Serializable]
public class ObfuscatedLong : ObfuscatedValue
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ObfuscatedLong"/> class.
	/// </summary>
	/// <param name="v">The long value to obscure.</param>
	public ObfuscatedLong(long v) : base(typeof(long), BitConverter.GetBytes(v)) {}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current long.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current long.</returns>
	public override string ToString()
	{
		return ((long)this).ToString();
	}

	/// <summary>
	/// Converts the numeric value of the current <see cref="T:System.Int64"/> object to its
	/// equivalent string representation, using the specified format.
	/// </summary>
	/// <param name="format">Format.</param>
	/// <returns>A <see cref="T:System.String"/>.</returns>
	public string ToString(string format)
	{
		return ((long)this).ToString(format);
	}

	/// <summary>
	/// Converts an instance to a long value.
	/// </summary>
	/// <param name="v">A <see cref="ObfuscatedLong"/> instance to convert.</param>
	/// <returns>The long value.</returns>
	public static implicit operator long(ObfuscatedLong v)
	{
		return (long) v.Get();
	}

	/// <summary>
	/// Converts a long value into an instance.
	/// </summary>
	/// <param name="v">The value to store inside an instance.</param>
	/// <returns>The <see cref="ObfuscatedLong"/> instance containing this value.</returns>
	public static implicit operator ObfuscatedLong(long v)
	{
		return new ObfuscatedLong(v);
	}
}
