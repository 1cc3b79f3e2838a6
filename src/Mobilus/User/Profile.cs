/*
 * Identifies a user by name, RFID tag ID and priority. Equals, ==, != and GetHashCode all use
 * these three fields, so separately built profiles with the same values compare equal and hash
 * alike. The parameterless constructor fills defaults, while Profile(bool) leaves the fields
 * unset.
 */
namespace Mobilus.User
{
	using System;
  using Mobilus.Skin;

  //contains all the information we need for a profile
  public class Profile
  {
    public string Name;
    public string RFIDTagID;
    public int Priority;

    public Profile()
		{
			this.Name= "Alex";
			this.RFIDTagID = "00000000000";
			this.Priority= 1;
		}

		public Profile(bool Setup)
		{
		}
	
		public override bool Equals(System.Object obj)
		{
      // Check for null values and compare run-time types.
      if (obj == null || obj.GetType() != typeof(Profile))
        return false;
        
			Profile p = (Profile)obj;
    
			return (Name == p.Name)
				&& (Priority == p.Priority)
				&& (RFIDTagID == p.RFIDTagID);
		}

		public override int GetHashCode()
		{
			// Joins the fields with newlines so that equal profiles, as Equals defines them,
			// produce equal hashes.
			return (Name + "\n" + RFIDTagID + "\n" + Priority).GetHashCode();
		}

	  public static bool operator ==(Profile c, Profile p)
		{
			// Casting to object avoids recursing into this operator. Two nulls are equal, and a
			// null and an instance are not.
			if ((object)c == null || (object)p == null)
				return (object)c == (object)p;

			return (c.Name == p.Name)
				&& (c.Priority == p.Priority)
				&& (c.RFIDTagID == p.RFIDTagID);
		}

		public static bool operator !=(Profile c, Profile p)
		{
			return !(c==p);
		}
  }
}
