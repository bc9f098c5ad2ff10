/*
 * Holds a certificate file name and its password.
 */
namespace Belrovan.Portal.Backend.Models
{
    public class CerificateModel
    {
        public string FileName { get; set; }
        public string Password { get; set; }
    }
}
