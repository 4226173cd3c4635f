using System.Runtime.Serialization;

namespace PetClient.Helper
{
    [DataContract(Name = "Phone")]
    public class Phone
    {
        [DataMember]
        public string PhoneNumber { get; set; }
    }
}
