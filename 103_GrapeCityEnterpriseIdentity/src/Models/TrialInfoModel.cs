using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// Who tries the product, as sent to the licensing service; a container install can hand it in
    /// as a JSON file.
    /// </summary>
    public class TrialInfoModel
    {
        public TrialInfoModel()
        {
        }

        public TrialInfoModel(string name, string company, string email, string phone, string country, string state, string city, string preferredContact, string source)
        {
            Name = name;
            Company = company;
            Email = email;
            Phone = phone;
            Country = country;
            State = state;
            City = city;
            PreferredContact = preferredContact;
            Source = source;
        }

        public string Name { get; set; }

        public string Company { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Country { get; set; }

        public string State { get; set; }

        public string City { get; set; }

        public string PreferredContact { get; set; }

        public string Source { get; set; }

        /// <summary>
        /// Name, company and a valid e-mail address are required.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(Name)
                   && !string.IsNullOrWhiteSpace(Company)
                   && Utility.Util.IsValidEmailAddress(Email);
        }

        /// <summary>
        /// The trial information in a JSON file; an empty model when the file is missing or unreadable.
        /// </summary>
        public static async Task<TrialInfoModel> ReadFromFileAsync(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    return JsonConvert.DeserializeObject<TrialInfoModel>(await File.ReadAllTextAsync(path)) ?? new TrialInfoModel();
                }
            }
            catch (JsonException)
            {
            }
            catch (IOException)
            {
            }

            return new TrialInfoModel();
        }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
