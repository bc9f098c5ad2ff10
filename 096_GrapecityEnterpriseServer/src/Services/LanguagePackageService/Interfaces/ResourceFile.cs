#nullable enable 


namespace Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces
{
    /// <summary>
    /// One file entry in a resource config item.
    /// </summary>
    public class ResourceFile
    {
        /// <summary>
        /// the resource file name which is usually located in the src/locales folder
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The concrete namespace of the resource file, by default, it equals to the value of the property Name.
        /// the namespace in the i18next(node resource file) will be mapped to the root key value in the language resource script file.
        /// </summary>
        public string? NameSpace{ get; set; }

        /// <summary>
        /// the partial resource keys which describes the part of resource that the current file owned.
        /// The key joins its parents in the resource object with the address JSON path rule which is dot(".").
        /// when the value is a string "*", it means all of the resources is the supposed content of the resource file.
        /// </summary>
        public string? TargetKeys { get; set; }
    }
}
