using UnityEngine;

/// <summary>
/// holds one password hash string, null until something assigns it
/// </summary>
public class PasswordHash {
	//the stored password hash is exposed here
	public string password_hash { get; set; }

}
