using System;

namespace TalraFen.Api.Models
{
	public class Address
	{
		public Address()
		{
		}

		public string Street
		{
			get;
			set;
		}

		public string City
		{
			get;
			set;
		}

		public string Province
		{
			get;
			set;
		}

		public string PostalCode
		{
			get;
			set;
		}

		public string Country
		{
			get;
			set;
		}
	}

	/// <summary>
	/// User model.
	/// </summary>
	public class UserModel
	{
		/// <summary>
		/// Separates the first and last name in the single stored name string.
		/// </summary>
		const string NameDivisor = ",";

		public UserModel ()
		{
		}

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public int Id
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the Lastname.
		/// </summary>
		/// <value>The lastname.</value>
		public string Lastname
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the Firstname.
		/// </summary>
		/// <value>The Firstname.</value>
		public string Firstname
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the email.
		/// </summary>
		/// <value>The email.</value>
		public string Email
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the address.
		/// </summary>
		/// <value>The address.</value>
		public Address Address
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the gender.
		/// </summary>
		/// <value>The gender.</value>
		public Gender Gender
		{
            get;
            set;
		}

		public string Language { get; set; } = "IT";

		public string RegistrationType { get; set; }


		/// <summary>
		/// Splits at every comma: "Ada,Lovelace" gives first "Ada" and last "Lovelace". Any parts
		/// after the second are dropped, a null input throws, and with no comma the last name stays
		/// null.
		/// </summary>
		public static Name GetName(string str)
		{
            var split = str.Split(new char[] { ',' });
            var name = new Name();

            if (split.Length == 1)
            {
                name.Firstname = split[0];
                return name;
            }

            name.Firstname = split[0];
            name.Lastname = split[1];

            return name;
        }

		/// <summary>
		/// Concatenating null gives an empty string, so a null first name produces ",Lovelace" and
		/// a null last name produces "Ada,".
		/// </summary>
		public static string SetName(string firstName, string lastName)
		{
			return firstName + NameDivisor + lastName;
        }

        public class Name
        {
            public Name()
            {
            }

            public string Firstname
            {
                get;
                set;
            }

            public string Lastname
            {
                get;
                set;
            }
        }
    }
}
