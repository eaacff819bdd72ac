namespace PrinoNo.CoreLib.Runtime.Enumerations
{
	public enum PermissionStatus : byte
	{
		Unknown = 0,
		
		Restricted = 1, //User is currently restricted
		
		Denied = 2, //User has denied permission
		Authorized = 3 //User has authorized permission
	}
}
