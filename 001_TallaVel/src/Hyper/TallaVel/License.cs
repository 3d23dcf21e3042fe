using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Hyper.TallaVel
{
	/// <summary class="type">
	/// The TallaVel license: an XML text in the database, signed by the vendor. The signature is
	/// checked with the vendor's public key installed in the machine key container "TallaVel".
	/// </summary>
	public class License
	{
		public Boolean                  Loaded;
		public Boolean                  Parsed;
		public String                   Error = "";
		public DateTime                 LicenseExpirationDate;
		public DateTime                 SupportExpirationDate;

		protected String                Owner = "";
		protected Int32                 LicensedVMLimit;
		protected Int32                 LicensedServerLimit;
		protected String                SignatureError = "";

		/// <summary class="method">
		/// Number of virtual machines allowed; 0 without a valid license.
		/// </summary>
		public Int32 VMLimit
		{
			get { return Valid() ? LicensedVMLimit : 0; }
		}

		/// <summary class="method">
		/// Number of servers allowed; 0 without a valid license.
		/// </summary>
		public Int32 ServerLimit
		{
			get { return Valid() ? LicensedServerLimit : 0; }
		}

		/// <summary class="method">
		/// Reads and parses the license text saved in the database.
		/// </summary>
		public void LoadFromDatabase()
		{
			// The flags and Error are reset first so a failed reload keeps nothing of an earlier
			// load. The parsed fields keep their old values, but Valid() ignores them while Parsed
			// is false.
			Loaded = false;
			Parsed = false;
			Error = "";

			String Text = Database.LoadParam("License");
			// A blank or whitespace-only text counts as no license. Loaded stays false, so
			// Warning() reports "No license".
			if (Text.Trim() == "")
			{
				Log.Add("no license");
				return;
			}
			Loaded = true;

			try
			{
				XmlDocument Document = new XmlDocument();
				Document.LoadXml(Text);
				XmlElement Root = Document.DocumentElement;

				Owner = ReadValue(Root, "Owner");
				// Dates must be exactly four-digit year, two-digit month and two-digit day joined
				// by dashes. Any other form throws into the catch below and leaves Parsed false.
				LicenseExpirationDate = DateTime.ParseExact(ReadValue(Root, "LicenseExpirationDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
				SupportExpirationDate = DateTime.ParseExact(ReadValue(Root, "SupportExpirationDate"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
				LicensedVMLimit = Convert.ToInt32(ReadValue(Root, "VMLimit"));
				LicensedServerLimit = Convert.ToInt32(ReadValue(Root, "ServerLimit"));
				// The signature is read before it is removed, so a license without one fails with
				// "License has no Signature".
				Byte[] Signature = Convert.FromBase64String(ReadValue(Root, "Signature"));

				// The signature covers the license without its Signature element
				Root.RemoveChild(Root["Signature"]);
				// A bad signature is stored, not thrown, so the license still counts as parsed and
				// Valid() reports the reason.
				SignatureError = VerifySignature(Root.OuterXml, Signature);

				// Set only after every field and the signature check, so any exception above
				// leaves it false.
				Parsed = true;
				Log.Add("license parsed, owner: " + Owner);
			}
			catch (Exception e)
			{
				Error = e.Message;
				Log.Add("ERROR: can't parse license: " + e.Message);
			}
		}

		private static String ReadValue(XmlElement Root, String Name)
		{
			// Takes the first child element of that name. A missing element throws, and the
			// caller's catch turns that into Error.
			XmlElement Element = Root[Name];
			if (Element == null)
				throw new Exception("License has no " + Name);

			return Element.InnerText.Trim();
		}

		/// <summary class="method">
		/// Returns why the signature of the text is not the vendor's, or "" when it is.
		/// </summary>
		private static String VerifySignature(String SignedText, Byte[] Signature)
		{
			try
			{
				CspParameters Parameters = new CspParameters();
				Parameters.KeyContainerName = "TallaVel";
				// UseExistingKey makes the provider throw CryptographicException when the
				// container is missing, instead of creating a new key pair that nothing was signed
				// with.
				Parameters.Flags = CspProviderFlags.UseMachineKeyStore | CspProviderFlags.UseExistingKey;

				RSACryptoServiceProvider Key = new RSACryptoServiceProvider(Parameters);

				// Checks an RSA signature over the SHA1 hash of the UTF-8 bytes of the text.
				if (!Key.VerifyData(Encoding.UTF8.GetBytes(SignedText), new SHA1CryptoServiceProvider(), Signature))
					return "License signature is not valid";
			}
			catch (CryptographicException e)
			{
				return "Can't verify license signature: " + e.Message;
			}

			return "";
		}

		/// <summary class="method">
		/// True when the license is signed by the vendor and not expired.
		/// </summary>
		public Boolean Valid()
		{
			if (!Parsed)
				return false;

			// Only the date part is compared, so a license stays valid through its expiration day.
			if (LicenseExpirationDate < DateTime.Today)
			{
				Error = "License expired on " + LicenseExpirationDate.ToShortDateString();
				return false;
			}

			// Valid() overwrites Error as a side effect, so VMLimit, ServerLimit and Warning() all
			// leave Error holding the latest result.
			Error = SignatureError;
			return Error == "";
		}

		/// <summary class="method">
		/// Returns the first license problem, or "" when there is none.
		/// </summary>
		public String Warning()
		{
			if (!Loaded)
				return "No license";

			if (!Parsed)
				return "Can't parse license: " + Error;

			if (!Valid())
				return "Invalid license: " + Error;

			if (SupportExpirationDate < DateTime.Today)
				return "Support expired on " + SupportExpirationDate.ToShortDateString();

			// Both counts are read under the server lock, so they come from one consistent state.
			lock (Data.Servers)
			{
				if (Data.Servers.Count > ServerLimit)
					return "You have " + Data.Servers.Count + " servers registered, but your license allows only " + ServerLimit + " servers";

				if (Data.Servers.VMCount() > VMLimit)
					return "You have " + Data.Servers.VMCount() + " virtual machines registered, but your license allows only " + VMLimit + " virtual machines";
			}

			return "";
		}

		/// <summary class="method">
		/// True when the license has a problem to show.
		/// </summary>
		public Boolean HaveWarnings()
		{
			return Warning() != "";
		}

		/// <summary class="method">
		/// The license owner for display.
		/// </summary>
		public String OwnerText()
		{
			return Owner;
		}
	}
}
