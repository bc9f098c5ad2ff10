#region frameworks
global using Microsoft.CodeAnalysis;
#endregion
