/*
 * Builds a device identifier by reading hardware properties through WMI, joining three parts with
 * a decoded separator, and hashing the text with SHA-1 into a string of formatted digest bytes.
 * The same hardware gives the same value, and a change to any property read changes the whole
 * identifier.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Text; 

public static class MachineIdentity
{
	/// <summary>
	/// Returns an ID unique to this device.
	/// </summary>
	/// <returns>Returns a consistent unique ID or empty string if it can't get one.</returns>
	public static string GetMachineId()
	{
		String identity = GetFirstIdentityPart() + StringDecoder.Decode("ᑳ");
		identity += GetSecondIdentityPart() + StringDecoder.Decode("ᑳ");
		identity += GetThirdIdentityPart();
		return ComputeHash(identity);
	}

	/// <summary>
	/// Retrieve an information from System.Management.ManagementObject instance
	/// </summary>
	/// <param name="wmiClass">WMI class name</param>
	/// <param name="wmiProperty">WMI class property name</param>
	/// <returns>Returns string value that WMI class property wrote.</returns>
	private static String GetWmiValue(String wmiClass, String wmiProperty)
	{

		// Exceptions from creating the class or listing its instances are not caught here and
		// reach the caller of GetMachineId; only errors reading a property on one instance are
		// skipped.
		ManagementClass mc = new ManagementClass(wmiClass);
		ManagementObjectCollection moc = mc.GetInstances();

		foreach (ManagementObject mo in moc)
		{
			try
			{
				if (mo[wmiProperty] != null)
				{
					// Returns the value from the first instance whose property is not null, so on
					// machines with several instances the enumeration order decides the result.
					return mo[wmiProperty].ToString();
				}
			}
			catch (Exception)
			{
				// do nothing
			}
		}

		return StringDecoder.Decode("");
	}

	private static String GetFirstIdentityPart()
	{
		String procId = StringDecoder.Decode("");
		if (procId == StringDecoder.Decode(""))
		{
			procId = GetWmiValue(StringDecoder.Decode("ᓀᓒᓗᒜᒛᓈᒹᓛᓘᓌᓎᓜᓜᓘᓛ"), StringDecoder.Decode("ᒹᓛᓘᓌᓎᓜᓜᓘᓛᒲᓍ"));
			if (procId == StringDecoder.Decode(""))
			{
				// Reached only when the first property came back empty. The third query runs only
				// if this one is empty too, and the property below is then appended whatever those
				// two returned.
				procId = GetWmiValue(StringDecoder.Decode("ᓀᓒᓗᒜᒛᓈᒹᓛᓘᓌᓎᓜᓜᓘᓛ"), StringDecoder.Decode("ᒷᓊᓖᓎ"));
				if (procId == StringDecoder.Decode(""))
				{
					procId = GetWmiValue(StringDecoder.Decode("ᓀᓒᓗᒜᒛᓈᒹᓛᓘᓌᓎᓜᓜᓘᓛ"), StringDecoder.Decode("ᒶᓊᓗᓞᓏᓊᓌᓝᓞᓛᓎᓛ"));
				}
				procId += GetWmiValue(StringDecoder.Decode("ᓀᓒᓗᒜᒛᓈᒹᓛᓘᓌᓎᓜᓜᓘᓛ"), StringDecoder.Decode("ᒶᓊᓡᒬᓕᓘᓌᓔᒼᓙᓎᓎᓍ"));
			}
		}
		return procId;
	}

	private static String GetSecondIdentityPart()
	{
		return GetWmiValue(StringDecoder.Decode("ᓀᓒᓗᒜᒛᓈᒫᒲᒸᒼ"), StringDecoder.Decode("ᒶᓊᓗᓞᓏᓊᓌᓝᓞᓛᓎᓛ"));
	}

	private static String GetThirdIdentityPart()
	{
		return GetWmiValue(StringDecoder.Decode("ᓀᓒᓗᒜᒛᓈᒫᓊᓜᓎᒫᓘᓊᓛᓍ"), StringDecoder.Decode("ᒶᓊᓗᓞᓏᓊᓌᓝᓞᓛᓎᓛ")) + GetWmiValue(StringDecoder.Decode("ᓀᓒᓗᒜᒛᓈᒫᓊᓜᓎᒫᓘᓊᓛᓍ"), StringDecoder.Decode("ᒷᓊᓖᓎ"))
		+ GetWmiValue(StringDecoder.Decode("ᓀᓒᓗᒜᒛᓈᒫᓊᓜᓎᒫᓘᓊᓛᓍ"), StringDecoder.Decode("ᒼᓎᓛᓒᓊᓕᒷᓞᓖᓋᓎᓛ"));
	}

	#region "hashing function"
	private static String ComputeHash(string text)
	{
		String sha1 = StringDecoder.Decode("");

		try
		{
			// Encoding.Unicode gives two bytes per character, so the hash is taken over the UTF-16
			// text.
			Byte[] buffer = Encoding.Unicode.GetBytes(text);
			SHA1 cryptoSHA1 = new SHA1Managed();

			Byte[] hash = cryptoSHA1.ComputeHash(buffer);
			StringBuilder sb = new StringBuilder();

			foreach (Byte hashByte in hash)
			{
				// One formatted piece is appended for each of the 20 bytes of the SHA-1 digest.
				sb.Append(hashByte.ToString(StringDecoder.Decode("ᓁᒛ")) ?? StringDecoder.Decode(""));
			}

			sha1 = sb.ToString();
		}
		catch (ArgumentException)
		{
			sha1 = StringDecoder.Decode("");
		}
		catch (System.InvalidOperationException)
		{
			sha1 = StringDecoder.Decode("");
		}
		catch (FormatException)
		{
			sha1 = StringDecoder.Decode("");
		}
		return sha1;
	}
	#endregion
}
