/*
 * Attaches a category and default message to fields of GcErrorCode, and reads them back from an
 * enum value through reflection in the GetExtension extension method.
 */
using System;
using System.Reflection;

namespace GrapeCity.Data.DataSource.Common.Abstraction.Exceptions {
  [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
  public sealed class ErrorCodeExtAttribute : Attribute {
    public string DefaultMessage { get; }
    public GcErrorCategory Category { get; }
    public ErrorCodeExtAttribute(GcErrorCategory category, string message) {
      this.Category = category;
      this.DefaultMessage = message;
    }
  }

  public static class GcErrorCodeExtension {
    public static (GcErrorCategory category, string message) GetExtension(this GcErrorCode code) {
      // The field is found by the value's name, so a value with no named field or without the
      // attribute ends in a NullReferenceException.
      var attribute = typeof(GcErrorCode).GetField(code.ToString()).GetCustomAttribute(typeof(ErrorCodeExtAttribute), false) as ErrorCodeExtAttribute;
      return (attribute.Category, attribute.DefaultMessage);
    }
  }
}
