using System.Runtime.Serialization;

namespace PetClient.Helper
{
    /// <summary>
    /// The fixed contract name keeps stored data readable even if the class is renamed.
    /// </summary>
    [DataContract(Name = "Account")]
    public class Account
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public int PasswordLength { get; set; }

        [DataMember]
        public bool IsAutoLogin { get; set; }
    }
}
