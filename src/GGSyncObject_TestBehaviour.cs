/*
 * Runs self-checks when the Unity component starts and reports each result through Debug.Log or
 * Debug.LogError rather than by throwing. Start runs three groups in a fixed sequence. The first
 * decodes a JSON string with SRF.Json and re-encodes it. The second hashes the same bytes
 * incrementally and in one call with SHA256. The third stores typed values in a GGSyncObject,
 * reads them back, round-trips them through JSON and checks a bad type read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using BrataRen.MergeDragons;
using UnityEngine;

public class GGSyncObject_TestBehaviour : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		// Each group writes its own START and END banner. A failure in one group is only logged,
		// so the following groups still run.
		Test_MiniJson.RunTest_Encoding();

		Test_Hash.RunTest_Sha256();

		Test_GGSyncData.TestSyncData();
	}

	/// <summary>
	/// An instance holds the fields decoded by the private constructor, and the static test methods
	/// compare those fields against literal expectations.
	/// </summary>
	private class Test_MiniJson
	{
		Dictionary<string, object> root;
		List<object> array;
		Obj obj;
		string str;
		string unicode;
		int _int;
		float _float;
		bool b;

		/// <summary>
		/// Each field is pulled from the parsed dictionary by key. The value casts are unboxing
		/// conversions, so they succeed only if the parser stored exactly an int, a float or a
		/// bool. Any other boxed numeric type throws InvalidCastException here, before any
		/// assertion runs.
		/// </summary>
		Test_MiniJson(string jsonString)
		{
			// decode
			root = SRF.Json.Deserialize(jsonString) as Dictionary<string, object>;
			array = root["array"] as List<object>;
			str = root["str"] as string;
			// The nested dictionary is serialized back to a string because Obj takes JSON text
			// rather than a dictionary.
			obj = new Obj(SRF.Json.Serialize(root["obj"]));
			unicode = root["unicode"] as string;
			_int = (int)root["int"];		// must case
			_float = (float)root["float"];	// must case
			b = (bool)root["b"];			// must case
		}

		/// <summary>
		/// The keys here are bare numbers instead of quoted strings. A null result from Deserialize
		/// is read as the parser rejecting them, and any non-null dictionary counts as acceptance.
		/// </summary>
		public static void RunTest_IntKeys()
		{
			Debug.Log(" ===== START TEST: Does MiniJson support int keys? =====");

			// encode
			string jsonString =
				"{ " +
				"1: [1.44,2,3,\"hello\",15], " +
				"2: {\"key1\":\"value1\", \"key2\":256}, " +
				"3: \"The quick brown fox \\\"jumps\\\" over the lazy dog \" " +
				"}";

			var root = SRF.Json.Deserialize(jsonString) as Dictionary<string, object>;

			// Success?
			if (root == null)
			{
				Debug.LogWarning("FAILED: MiniJSON does NOT support int keys.");
			}
			else
			{
				Debug.Log("PASSED: MiniJSON supports int keys!");
			}

			Debug.Log(" ===== END TEST: Does MiniJson support int keys? =====");
		}

		public static void RunTest_Encoding()
		{
			Debug.Log(" ===== START TEST: MiniJson Encoding =====");

			// encode
			string jsonString =
				"{ " +
				"\"array\": [1.44,2,3,\"hello\",15], " +
				"\"obj\": {\"key1\":\"value1\", \"key2\":256}, " +
				"\"str\": \"The quick brown fox \\\"jumps\\\" over the lazy dog.\", " +
				"\"unicode\": \"ぁ Menú sesión\", " +
				"\"int\": 65536, " +
				"\"float\": 3.1415926, " +
				"\"b\": true, " +
				"\"null\": null " +
				"}";

			// The expected values below mirror the literals in jsonString, for example 65536 for
			// "int" and 256 for the nested "key2".
			var test = new Test_MiniJson(jsonString);

			// assertions

			// int
			int _int = 65536;
			if (test._int == _int)
			{
				Debug.Log("decode int: PASSED!");
			}
			else
			{
				Debug.LogError("decode int: FAILED!");
			}

			// float
			float _float = 1.44f;
			// The float check uses the first array element, 1.44, instead of the "float" key. It
			// is unboxed directly, so it must have been stored as a float.
			if ((float)(test.array[0]) == _float)
			{
				Debug.Log("decode float: PASSED!");
			}
			else
			{
				Debug.LogError("decode float: FAILED!");
			}

			// string
			string _str = "The quick brown fox \"jumps\" over the lazy dog.";
			if (test.str == _str)
			{
				Debug.Log("decode string: PASSED!");
			}
			else
			{
				Debug.LogError("decode string: FAILED!");
			}

			// unicode
			string _unicode = "ぁ Menú sesión";
			if (test.unicode == _unicode)
			{
				Debug.Log("decode unicode: PASSED!");
			}
			else
			{
				Debug.LogError("decode unicode: FAILED!");
			}

			// nested int
			int _key2 = 256;
			// The nested value is reached through Obj, which parsed the re-serialized "obj"
			// section.
			if (test.obj.key2 == _key2)
			{
				Debug.Log("decode nested int: PASSED!");
			}
			else
			{
				Debug.LogError("decode nested int: FAILED!");
			}

			// re-encode json, check vs original
			string jsonString2 = SRF.Json.Serialize(test.root);
			Debug.Log(jsonString2);
			string jsonString3 = "{\"array\":[1.44,2,3,\"hello\",15],\"obj\":{\"key1\":\"value1\",\"key2\":256},\"str\":\"The quick brown fox \\\"jumps\\\" over the lazy dog.\",\"unicode\":\"\\u3041 Men\\u00fa sesi\\u00f3n\",\"int\":65536,\"float\":3.1415925,\"b\":true,\"null\":null}";
			Debug.Log(jsonString3);

			if (jsonString2 == jsonString3)
			{
				Debug.Log("re-encode json: PASSED!");
			}
			else
			{
				Debug.LogError("re-encode json: FAILED!");
			}

			Debug.Log(" ===== END TEST: MiniJson Encoding =====");
		}

		/// <summary>
		/// Decodes a two-key object from its own JSON text. key2 is unboxed, so it needs a stored
		/// int, for example 256.
		/// </summary>
		private class Obj
		{
			public string key1;
			public int key2;

			public Obj(string jsonString)
			{
				var dict = SRF.Json.Deserialize(jsonString) as Dictionary<string, object>;

				key1 = dict["key1"] as string;
				key2 = (int)dict["key2"];
			}
		}
	}

	//===================================

	private static class Test_Hash
	{
		/// <summary>
		/// Both blocks must produce the same expectedResult. That shows that feeding "123", "456"
		/// and then "789" in pieces gives the same digest as hashing "123456789" in a single call.
		/// </summary>
		public static void RunTest_Sha256()
		{
			Debug.Log(" ===== START TEST: SHA256 Hash =====");

			//---------
			string expectedResult = "FeKw08M4keuw8e9gnsQZQgwg4yDOlMZfvIwzEkSOsiU=";

			using (SHA256 sha256 = SHA256.Create())
			{
				// buffer a
				byte[] toBuffer1 = Encoding.ASCII.GetBytes("123");
				byte[] toBuffer2 = Encoding.ASCII.GetBytes("456");
				byte[] toFinal = Encoding.ASCII.GetBytes("789");

				// Passing the input array as the output buffer at the same offset copies the bytes
				// onto themselves, so the array is left unchanged.
				sha256.TransformBlock(toBuffer1, 0, toBuffer1.Length, toBuffer1, 0);
				sha256.TransformBlock(toBuffer2, 0, toBuffer2.Length, toBuffer2, 0);
				sha256.TransformFinalBlock(toFinal, 0, toFinal.Length);

				// Hash is read only after TransformFinalBlock, because the digest is complete only
				// at that point.
				string result = Convert.ToBase64String(sha256.Hash);
				Debug.Log(result);

				if (result == expectedResult)
				{
					Debug.Log("multi-hash: PASSED!");
				}
				else
				{
					Debug.LogError("multi-hash: FAILED!");
				}
			}

			//-------

			using (SHA256 sha256 = SHA256.Create())
			{
				// buffer b
				byte[] buffer = Encoding.ASCII.GetBytes("123456789");
				sha256.TransformFinalBlock(buffer, 0, buffer.Length);

				string result = Convert.ToBase64String(sha256.Hash);
				Debug.Log(result);

				if (result == expectedResult)
				{
					Debug.Log("single-hash: PASSED!");
				}
				else
				{
					Debug.LogError("single-hash: FAILED!");
				}
			}

			Debug.Log(" ===== END TEST: SHA256 Hash =====");
		}
	}

	//===================================

	private class Test_SyncData : GGSyncObject
	{
		/// <summary>
		/// The enum's numeric values 0 to 4 are used as the integer sync keys. TestMissing (4) is
		/// never stored, so it serves as the absent key.
		/// </summary>
		public enum Keys
		{
			TestInt,
			TestFloat,
			TestBool,
			TestNested,
			TestMissing
		}
		/// <summary>
		/// Returns the enum's number as decimal text, for example TestNested gives "3". These match
		/// the key strings that appear in the encoded JSON below.
		/// </summary>
		public static string GetKey(Keys key)
		{
			return ((int)key).ToString();
		}
	}
	private static class Test_GGSyncData
	{
		public static void TestSyncData()
		{
			Debug.Log(" ===== START TEST: GGSyncData =====");

			// Values are written to a plain GGSyncObject. Test_SyncData is used later as the type
			// requested by GetSyncObject and as the target for decoding.
			var sd = new GGSyncObject();

			// set some values
			{
				sd.SetValue((int)Test_SyncData.Keys.TestInt, 3);
				sd.SetValue((int)Test_SyncData.Keys.TestFloat, 3.14159f);
				sd.SetValue((int)Test_SyncData.Keys.TestBool, true);

				var nested = new GGSyncObject();
				nested.SetValue((int)Test_SyncData.Keys.TestInt, 345);
				nested.SetValue((int)Test_SyncData.Keys.TestFloat, 7.89f);
				nested.SetValue((int)Test_SyncData.Keys.TestBool, true);

				// The nested object is stored under key 3. It reuses keys 0 to 2, which stay
				// separate from the outer object's own keys.
				sd.SetValue((int)Test_SyncData.Keys.TestNested, nested);
			}

			// read some values
			{

				// int
				{
					int expected = 3;
					int result = sd.GetInt((int)Test_SyncData.Keys.TestInt);
					if (result == expected)
					{
						Debug.Log("int: PASSED!");
					}
					else
					{
						Debug.LogError("int: FAILED!  expected=" + expected + "  result=" + result);
					}
				}

				// float
				{
					float expected = 3.14159f;
					float result = sd.GetFloat((int)Test_SyncData.Keys.TestFloat);
					if (result == expected)
					{
						Debug.Log("float: PASSED!");
					}
					else
					{
						Debug.LogError("float: FAILED!  expected=" + expected + "  result=" + result);
					}
				}

				// bool
				{
					bool expected = true;
					bool result = sd.GetBool((int)Test_SyncData.Keys.TestBool);
					if (result == expected)
					{
						Debug.Log("bool: PASSED!");
					}
					else
					{
						Debug.LogError("bool: FAILED!  expected=" + expected + "  result=" + result);
					}
				}

				// missing
				try
				{
					// Key 4 was never set. The test expects a read of a missing key to return 0
					// and counts a thrown exception as a failure.
					int result = sd.GetInt((int)Test_SyncData.Keys.TestMissing);
					int expected = 0;
					if (result == expected)
					{
						Debug.Log("missing value: PASSED!");
					}
					else
					{
						Debug.Log("missing value: FAILED!");
					}
				}
				catch (Exception e)
				{
					Debug.LogError("missing value: FAILED!  Exception caught: " + e.Message);
				}

				// nested
				var nested = sd.GetSyncObject<Test_SyncData>((int)Test_SyncData.Keys.TestNested);

				// nested int
				{
					int expected = 345;
					int result = nested.GetInt((int)Test_SyncData.Keys.TestInt);
					if (result == expected)
					{
						Debug.Log("nested int: PASSED!");
					}
					else
					{
						Debug.LogError("nested int: FAILED!  expected=" + expected + "  result=" + result);
					}
				}
				// nested float
				{
					float expected = 7.89f;
					float result = nested.GetFloat((int)Test_SyncData.Keys.TestFloat);
					if (result == expected)
					{
						Debug.Log("nested float: PASSED!");
					}
					else
					{
						Debug.LogError("nested float: FAILED!  expected=" + expected + "  result=" + result);
					}
				}
				// nested bool
				{
					bool expected = true;
					bool result = nested.GetBool((int)Test_SyncData.Keys.TestBool);
					if (result == expected)
					{
						Debug.Log("nested bool: PASSED!");
					}
					else
					{
						Debug.LogError("nested bool: FAILED!  expected=" + expected + "  result=" + result);
					}
				}
			}

			// encode, check against expected result
			string json = sd.WriteToJson();
			{
				Debug.Log(json);

				// The expected text uses the decimal key strings, so TestNested becomes "3"
				// holding the inner object. The floats are expected to print as 3.14159 and 7.89.
				string compare = "{\"0\":3,\"1\":3.14159,\"2\":true,\"3\":{\"0\":345,\"1\":7.89,\"2\":true}}";
				if (json == compare)
				{
					Debug.Log("json encoding: PASSED!");
				}
				else
				{
					Debug.LogError("json encoding: FAILED!");
				}
			}

			// decode
			{
				var sd2 = new Test_SyncData();
				// The object is decoded from the JSON produced above, and only the top-level int,
				// float and bool are checked afterwards.
				sd2.ReadFromJson(json);
			
				// int
				{
					int expected = 3;
					int result = sd2.GetInt((int)Test_SyncData.Keys.TestInt);
					if (result == expected)
					{
						Debug.Log("decoded int: PASSED!");
					}
					else
					{
						Debug.LogError("decoded int: FAILED!  expected=" + expected + "  result=" + result);
					}
				}

				// float
				{
					float expected = 3.14159f;
					float result = sd2.GetFloat((int)Test_SyncData.Keys.TestFloat);
					if (result == expected)
					{
						Debug.Log("decoded float: PASSED!");
					}
					else
					{
						Debug.LogError("decoded float: FAILED!  expected=" + expected + "  result=" + result);
					}
				}

				// bool
				{
					bool expected = true;
					bool result = sd2.GetBool((int)Test_SyncData.Keys.TestBool);
					if (result == expected)
					{
						Debug.Log("decoded bool: PASSED!");
					}
					else
					{
						Debug.LogError("decoded bool: FAILED!  expected=" + expected + "  result=" + result);
					}
				}
			}

			// invalid
			{
				try
				{
					// Key 0 holds the int 3, so a read as float is expected to throw
					// InvalidCastException. Getting no exception, or an exception of any other
					// type, is logged as a failure.
					sd.GetFloat((int)Test_SyncData.Keys.TestInt);
					Debug.LogError("invalid value: FAILED!  expected InvalidCastException, got nothing.");
				}
				catch (InvalidCastException e)
				{
					Debug.Log("invalid value: PASSED!  Exception caught: " + e.Message);
				}
				catch (Exception e)
				{
					Debug.LogError("invalid value: FAILED!  expected InvalidCastException, received: " + e.Message);
				}
			}
			
			Debug.Log(" ===== END TEST: GGSyncData =====");
		}
	}

	//===================================

	private class Test_Boxing
	{
		/// <summary>
		/// A mutable reference wrapper, so one instance in the dictionary and one in a static field
		/// share the same value.
		/// </summary>
		private class SyncInt
		{
			public int value = 0;
		}

		private class Sync<T>
		{
			public T value { get; set; }
		}

		public const int Format = 0x0000004;
		/// <summary>
		/// A single shared instance. Storing it in the dictionary stores a reference, so a change
		/// made through either path is visible through both.
		/// </summary>
		static SyncInt SyncFormat = new SyncInt{ value = Format };
		static Dictionary<int, object> _dict = new Dictionary<int, System.Object>();

		public static void RunTest_Boxing(string arg)
		{
			// The const is boxed anew on each Add, so entries 0 and 3 hold separate boxes with
			// equal values. Because Add rejects duplicate keys, a second call with this static
			// dictionary throws ArgumentException.
			_dict.Add(0, Format);
			_dict.Add(1, new SyncInt { value = Format });
			_dict.Add(2, SyncFormat);
			_dict.Add(3, Format);
			
			// When arg is null, the nullable has no value and boxing it stores null under key 4.
			// Otherwise the stored object is a boxed int.
			int? optionalInt = arg != null ? Format : (int?)null;	//option
			_dict.Add(4, optionalInt);

			Sync<int> value = new Sync<int> { value = Format };
			_dict.Add(5, value);
			// boxedVal is a boxed copy of the int, while objValue refers to the same Sync<int>
			// instance that is stored under key 5.
			object boxedVal = value.value;			
			object objValue = value;
			int sameValue = (objValue as Sync<int>).value;
			object readBack;
			if (_dict.TryGetValue(5, out readBack))
			{
				// The type test guards the as-cast, so the property is read only when the entry
				// really is a Sync<int>.
				if (readBack is Sync<int>)
				{
					int originalValue = (readBack as Sync<int>).value;
				}
			}
		}
	}
}
