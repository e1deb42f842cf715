using System.ComponentModel.DataAnnotations;

namespace ElvaLor.Enterprise.Entities
{
	/// <summary>
	/// Windows account
	/// </summary>
	public class WindowsAccount
	{
		public int Id { get; set; }

		/// <summary>
		/// Is user domain user
		/// </summary>
		public bool IsDomainUser { get; set; }

		/// <summary>
		/// Domain name for domain user or computer name for computer user
		/// </summary>
		[MaxLength(255)]
		public string ComputerOrDomainName { get; set; }

		/// <summary>
		/// Windows login (for domain user)
		/// </summary>
		[MaxLength(64)]
		public string WindowsUserLogin { get; set; }

		/// <summary>
		/// SID
		/// </summary>
		[MaxLength(96)]
		public string WindowsUserSID { get; set; }

		/// <summary>
		/// Password of windows user
		/// </summary>
		[MaxLength(512)]
		public string WindowsUserPassword  { get; set; }

		/// <summary>
		/// Has no MaxLength, unlike the other account fields.
		/// </summary>
		public string WindowsUserDN { get; set; }

        public bool IsWindowsPasswordSaved { get; set; }

        public bool IsWindowsPasswordInstalled { get; set; }

        /// <summary>
        /// Nullable, so a Windows account can exist without an Account.
        /// </summary>
        public int? AccountId { get; set; }

        public virtual Account Account { get; set; }
    }
}
