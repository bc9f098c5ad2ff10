/*
 * Parameter direction flags; InOut combines Input and Output as 3.
 */
using System;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

[Flags]
public enum ParameterMode
{
	Input = 1,
	Output = 2,
	InOut = Input | Output,
	Result = 4
}
