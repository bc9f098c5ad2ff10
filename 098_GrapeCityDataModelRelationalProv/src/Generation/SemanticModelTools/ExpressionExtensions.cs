/*
 * Builds semantic-model expression trees through chained extension calls. Leaf builders wrap an
 * attribute, entity or plain value in a new Expression. Every other builder creates a FunctionNode
 * named by a fixed string, fills its Arguments in a fixed positional order, and returns it in a
 * new Expression. Constant operands are wrapped as LiteralNode expressions, which is why most
 * operations have both an Expression overload and value-typed overloads. Calls nest outward, so
 * attribute.Reference().Year().EqualTo(2020) yields EqualTo(Year(ref), literal 2020). The class
 * holds no fields and no shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
	/// <summary>
	/// Static and stateless, so any thread may call it. Each call allocates its own FunctionNode
	/// and wrapping Expression and never reuses one across calls. Within a node, the order of the
	/// Arguments.Add calls is all that tells operands apart, for example dividend from divisor.
	/// Reordering those lines changes what the node means to whatever reads it, even though the
	/// node name stays the same.
	/// </summary>
	public static class ExpressionExtensions
	{
		/// <summary>
		/// Produces a leaf with no role path of its own. Path is left exactly as a new Expression
		/// initializes it, because no items are added here.
		/// </summary>
		public static Expression Reference(this Attribute attribute)
			=> new Expression { Node = new AttributeReferenceNode(attribute) };
		/// <summary>
		/// Roles are appended to Path in the order the sequence enumerates them, each wrapped in
		/// its own RolePathItem. For roles [A, B] the path becomes A then B. The sequence is
		/// enumerated once, here.
		/// </summary>
		public static Expression Reference(this Attribute attribute, IEnumerable<Role> path)
		{
			var result = new Expression { Node = new AttributeReferenceNode(attribute) };
			// A null sequence is treated like an absent path, so the result equals that of the
			// single-argument overload. An empty sequence also adds nothing.
			if (path != null)
				result.Path.AddRange(path.Select(x => new RolePathItem(x)));
			return result;
		}
		/// <summary>
		/// Wraps the single role in a one-element array and delegates to the path overload. A null
		/// role is not filtered out: the array is non-null, so the null guard there passes, and one
		/// RolePathItem is built from null.
		/// </summary>
		public static Expression Reference(this Attribute attribute, Role role) => attribute.Reference(new[] { role });
		/// <summary>
		/// Entity counterpart of the attribute leaf. It never touches Path, so no role navigation
		/// is attached.
		/// </summary>
		public static Expression Reference(this Entity entity)
			=> new Expression { Node = new EntityReferenceNode(entity) };
		/// <summary>
		/// TValue is unconstrained, so any value becomes the literal as given, including null,
		/// arrays or another Expression. Value types are boxed when stored in Value.
		/// </summary>
		public static Expression Literal<TValue>(this TValue value)
			=> new Expression { Node = new LiteralNode { Value = value } };

		// Aggregate
		public static Expression Count(this Expression expression)
		{
			// Each aggregate builder makes a one-argument node whose only distinguishing feature
			// is its name string. x.Count() yields Count(x), and chaining x.Count().Max() nests as
			// Max(Count(x)).
			var node = new FunctionNode("Count");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression CountDistinct(this Expression expression)
		{
			// Distinctness is expressed by a separate node name rather than a flag or extra
			// argument. Consumers therefore see "CountDistinct" as its own function, not as a
			// variant of Count.
			var node = new FunctionNode("CountDistinct");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Max(this Expression expression)
		{
			// Max and Min share the same single-argument shape. Only the name string separates
			// them.
			var node = new FunctionNode("Max");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Min(this Expression expression)
		{
			var node = new FunctionNode("Min");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression SqSum(this Expression expression)
		{
			// Emits the name "SqSum" exactly as written. Any code matching node names must use
			// this spelling.
			var node = new FunctionNode("SqSum");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Sum(this Expression expression)
		{
			var node = new FunctionNode("Sum");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Average(this Expression expression)
		{
			// The C# method is Average, but the node name is "Avg". Code that inspects or
			// translates nodes by name must look for "Avg", not "Average".
			var node = new FunctionNode("Avg");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression StDev(this Expression expression)
		{
			// StDev and StDevP, and likewise Var and VarP, are distinct names with an identical
			// one-argument layout. Swapping the strings would silently swap the functions.
			var node = new FunctionNode("StDev");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression StDevP(this Expression expression)
		{
			var node = new FunctionNode("StDevP");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Var(this Expression expression)
		{
			// Same single-argument pattern as StDev. The receiver is the only argument.
			var node = new FunctionNode("Var");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}		
		public static Expression VarP(this Expression expression)
		{
			var node = new FunctionNode("VarP");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}

		// Conversion
		public static Expression If(this Expression expression, Expression trueExpression, Expression falseExpression)
		{
			// The receiver is the condition and becomes argument 0, followed by the true branch
			// and then the false branch. c.If(a, b) yields If(c, a, b), always with three
			// arguments.
			var node = new FunctionNode("If");
			node.Arguments.Add(expression);
			node.Arguments.Add(trueExpression);
			node.Arguments.Add(falseExpression);
			return new Expression { Node = node };
		}
		/// <summary>
		/// The values expression is added as one argument, not spread into several. This overload
		/// is chosen whenever the second argument's static type is Expression.
		/// </summary>
		public static Expression In(this Expression expression, Expression values)
		{
			var node = new FunctionNode("In");
			node.Arguments.Add(expression);
			node.Arguments.Add(values);
			return new Expression { Node = node };
		}
		public static Expression NotIn(this Expression expression, Expression values)
		{
			var node = new FunctionNode("NotIn");
			node.Arguments.Add(expression);
			node.Arguments.Add(values);
			return new Expression { Node = node };
		}
		/// <summary>
		/// The params array is stored whole as the Value of a single literal, so the node always
		/// has exactly two arguments. x.In("a", "b") yields In(x, literal string[] {"a", "b"}).
		/// Calling x.In() with no values stores an empty string array.
		/// </summary>
		public static Expression In(this Expression expression, params string[] values)
		{
			var node = new FunctionNode("In");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		/// <summary>
		/// Mirror of the string In overload with the name "NotIn". The values again form one
		/// array-valued literal argument.
		/// </summary>
		public static Expression NotIn(this Expression expression, params string[] values)
		{
			var node = new FunctionNode("NotIn");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		/// <summary>
		/// The DateTime overload keeps the element type in the stored array, so consumers can tell
		/// date lists from string or numeric lists by the literal's runtime type.
		/// </summary>
		public static Expression In(this Expression expression, params DateTime[] values)
		{
			var node = new FunctionNode("In");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		public static Expression NotIn(this Expression expression, params DateTime[] values)
		{
			var node = new FunctionNode("NotIn");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		/// <summary>
		/// The int overload stores an int[]. x.In(1, 2, 3) yields two arguments: x and a literal
		/// holding {1, 2, 3}.
		/// </summary>
		public static Expression In(this Expression expression, params int[] values)
		{
			var node = new FunctionNode("In");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		public static Expression NotIn(this Expression expression, params int[] values)
		{
			var node = new FunctionNode("NotIn");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		/// <summary>
		/// The double overload stores a double[]. Integer literals passed alone bind to the int
		/// overload instead, so x.In(1, 2) yields an int[], while x.In(1.0, 2) yields a double[].
		/// </summary>
		public static Expression In(this Expression expression, params double[] values)
		{
			var node = new FunctionNode("In");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		public static Expression NotIn(this Expression expression, params double[] values)
		{
			var node = new FunctionNode("NotIn");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		/// <summary>
		/// The decimal overload stores a decimal[]. Values need the m suffix to bind here, for
		/// example x.In(1.5m, 2m).
		/// </summary>
		public static Expression In(this Expression expression, params decimal[] values)
		{
			var node = new FunctionNode("In");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		public static Expression NotIn(this Expression expression, params decimal[] values)
		{
			var node = new FunctionNode("NotIn");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = values } });
			return new Expression { Node = node };
		}
		/// <summary>
		/// The conversion builders (Decimal, Int, Float, Text) are one-argument nodes. The target
		/// type is carried only by the node name, with no type object attached.
		/// </summary>
		public static Expression Decimal(this Expression expression)
		{
			var node = new FunctionNode("Decimal");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Int(this Expression expression)
		{
			var node = new FunctionNode("Int");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Float(this Expression expression)
		{
			var node = new FunctionNode("Float");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Text(this Expression expression)
		{
			var node = new FunctionNode("Text");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}

		// DateTime
		public static Expression DateAdd(this Expression expression, DatePart datePart, Expression value)
		{
			// Unlike most builders, the receiver goes last. The date-part token comes first, then
			// the amount, then the date. d.DateAdd(DatePart.Month, amount) yields DateAdd("MONTH",
			// amount, d).
			var node = new FunctionNode("DateAdd");
			// The token comes from the private mapper. A DatePart value it does not map throws
			// ArgumentOutOfRangeException here, before any node is returned.
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = ToString(datePart) } });
			node.Arguments.Add(value);
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression DateAdd(this Expression expression, DatePart datePart, int value)
		{
			var node = new FunctionNode("DateAdd");
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = ToString(datePart) } });
			// The int amount is stored as a boxed int literal in the middle position.
			// d.DateAdd(DatePart.Day, 7) yields DateAdd("DAY", 7, d).
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression DateDiff(this Expression expression, DatePart datePart, Expression value)
		{
			// Uses the same order as DateAdd, with the receiver last: the token, then the other
			// operand, then the receiver. a.DateDiff(DatePart.Day, b) yields DateDiff("DAY", b,
			// a), so the receiver is not the first operand after the token.
			var node = new FunctionNode("DateDiff");
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = ToString(datePart) } });
			node.Arguments.Add(value);
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression DateDiff(this Expression expression, DatePart datePart, DateTime value)
		{
			var node = new FunctionNode("DateDiff");
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = ToString(datePart) } });
			// The DateTime constant is wrapped as a literal in the middle slot, keeping the same
			// three-argument layout as the Expression overload.
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Date(this Expression expression, Expression month, Expression day)
		{
			// The receiver comes first, then month, then day. Unlike DateAdd and DateDiff, no
			// date-part token is added.
			var node = new FunctionNode("Date");
			node.Arguments.Add(expression);
			node.Arguments.Add(month);
			node.Arguments.Add(day);
			return new Expression { Node = node };
		}
		public static Expression Date(this Expression expression, Expression month, int day)
		{
			// The four Date overloads differ only in which of month and day become int literals.
			// Each always yields three arguments in the same order.
			var node = new FunctionNode("Date");
			node.Arguments.Add(expression);
			node.Arguments.Add(month);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = day } });
			return new Expression { Node = node };
		}
		public static Expression Date(this Expression expression, int month, Expression day)
		{
			var node = new FunctionNode("Date");
			node.Arguments.Add(expression);
			// A constant month becomes an int literal in position 1. x.Date(3, dayExpr) yields
			// Date(x, 3, dayExpr).
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = month } });
			node.Arguments.Add(day);
			return new Expression { Node = node };
		}
		public static Expression Date(this Expression expression, int month, int day)
		{
			var node = new FunctionNode("Date");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = month } });
			// Both constants become literals, so x.Date(12, 31) yields Date(x, 12, 31).
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = day } });
			return new Expression { Node = node };
		}
		public static Expression DateOnly(this Expression expression)
		{
			// The component extractors from here to Year are one-argument nodes named after the
			// component. Only the string differs between them.
			var node = new FunctionNode("DateOnly");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Day(this Expression expression)
		{
			var node = new FunctionNode("Day");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression DayOfWeek(this Expression expression)
		{
			// The node name here is "DayOfWeek", while the DatePart mapper uses "WEEKDAY" for
			// DatePart.WeekDay. The two vocabularies are separate.
			var node = new FunctionNode("DayOfWeek");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression DayOfYear(this Expression expression)
		{
			var node = new FunctionNode("DayOfYear");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Hour(this Expression expression)
		{
			var node = new FunctionNode("Hour");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Minute(this Expression expression)
		{
			var node = new FunctionNode("Minute");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Month(this Expression expression)
		{
			var node = new FunctionNode("Month");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Quarter(this Expression expression)
		{
			// Quarter and Week follow the same one-argument layout as the other component
			// extractors.
			var node = new FunctionNode("Quarter");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Second(this Expression expression)
		{
			var node = new FunctionNode("Second");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Week(this Expression expression)
		{
			var node = new FunctionNode("Week");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Year(this Expression expression)
		{
			var node = new FunctionNode("Year");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}

		/// <summary>
		/// Maps each named DatePart to an uppercase token that becomes the first literal argument
		/// of DateAdd and DateDiff. Any other value, such as a cast integer or an enum member added
		/// later without a case here, hits the discard arm and throws ArgumentOutOfRangeException.
		/// New members must therefore be added here before they can be used.
		/// </summary>
		private static string ToString(DatePart datePart) =>
			datePart switch
			{
				DatePart.Year => "YEAR",
				DatePart.Quarter => "QUARTER",
				DatePart.Month => "MONTH",
				DatePart.DayOfYear => "DAYOFYEAR",
				DatePart.Day => "DAY",
				DatePart.Week => "WEEK",
				DatePart.WeekDay => "WEEKDAY",
				DatePart.Hour => "HOUR",
				DatePart.Minute => "MINUTE",
				DatePart.Second => "SECOND",
				DatePart.Millisecond => "MILLISECOND",
				_ => throw new ArgumentOutOfRangeException(nameof(datePart))
			};

		// Logical
		public static Expression And(this Expression expression, Expression value)
		{
			// A binary node with the receiver on the left. Chaining a.And(b).And(c) nests to the
			// left as And(And(a, b), c); no flattening into one multi-argument node happens.
			var node = new FunctionNode("And");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Or(this Expression expression, Expression value)
		{
			// Same shape and left-nesting as And. Mixing them follows call order, so
			// a.Or(b).And(c) yields And(Or(a, b), c).
			var node = new FunctionNode("Or");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Not(this Expression expression)
		{
			// One-argument node. Calling Not twice yields Not(Not(x)); nothing collapses it.
			var node = new FunctionNode("Not");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}

		// Mathematics
		public static Expression Mod(this Expression expression, Expression divisor)
		{
			// The receiver is the dividend in position 0 and the divisor is in position 1. The int
			// overload wraps the divisor as a literal.
			var node = new FunctionNode("Mod");
			node.Arguments.Add(expression);
			node.Arguments.Add(divisor);
			return new Expression { Node = node };
		}
		public static Expression Mod(this Expression expression, int divisor)
		{
			var node = new FunctionNode("Mod");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = divisor } });
			return new Expression { Node = node };
		}
		public static Expression Trunc(this Expression expression, Expression length)
		{
			// The receiver is the value in position 0, followed by the length operand. x.Trunc(2)
			// yields Trunc(x, literal 2).
			var node = new FunctionNode("Trunc");
			node.Arguments.Add(expression);
			node.Arguments.Add(length);
			return new Expression { Node = node };
		}
		public static Expression Trunc(this Expression expression, int length)
		{
			var node = new FunctionNode("Trunc");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = length } });
			return new Expression { Node = node };
		}
		public static Expression Round(this Expression expression, Expression length)
		{
			// Same two-argument layout as Trunc, with only the name differing.
			var node = new FunctionNode("Round");
			node.Arguments.Add(expression);
			node.Arguments.Add(length);
			return new Expression { Node = node };
		}
		public static Expression Round(this Expression expression, int length)
		{
			var node = new FunctionNode("Round");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = length } });
			return new Expression { Node = node };
		}

		// Arithmetic
		public static Expression Add(this Expression expression, Expression value)
		{
			// The Add, Subtract, Multiply, Divide and Exponential overloads keep the CLR type of a
			// constant in its literal. x.Add(1) stores an int, x.Add(1.0) a double, and x.Add(1m)
			// a decimal.
			var node = new FunctionNode("Add");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Add(this Expression expression, int value)
		{
			var node = new FunctionNode("Add");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Add(this Expression expression, double value)
		{
			var node = new FunctionNode("Add");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Add(this Expression expression, decimal value)
		{
			var node = new FunctionNode("Add");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Subtract(this Expression expression, Expression value)
		{
			// Operand order matters for non-commutative nodes. x.Subtract(5) yields Subtract(x,
			// 5), that is the receiver minus the value, never the reverse.
			var node = new FunctionNode("Subtract");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Subtract(this Expression expression, int value)
		{
			var node = new FunctionNode("Subtract");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Subtract(this Expression expression, double value)
		{
			var node = new FunctionNode("Subtract");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Subtract(this Expression expression, decimal value)
		{
			var node = new FunctionNode("Subtract");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Multiply(this Expression expression, Expression value)
		{
			var node = new FunctionNode("Multiply");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Multiply(this Expression expression, int value)
		{
			var node = new FunctionNode("Multiply");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Multiply(this Expression expression, double value)
		{
			var node = new FunctionNode("Multiply");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Multiply(this Expression expression, decimal value)
		{
			var node = new FunctionNode("Multiply");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Divide(this Expression expression, Expression value)
		{
			// The receiver is the dividend in position 0. Nothing here checks for a zero divisor,
			// so x.Divide(0) still builds Divide(x, literal 0).
			var node = new FunctionNode("Divide");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Divide(this Expression expression, int value)
		{
			var node = new FunctionNode("Divide");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Divide(this Expression expression, double value)
		{
			var node = new FunctionNode("Divide");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Divide(this Expression expression, decimal value)
		{
			var node = new FunctionNode("Divide");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Exponential(this Expression expression, Expression power)
		{
			// The receiver is the base in position 0 and the power is in position 1.
			// x.Exponential(2) yields Exponential(x, literal 2).
			var node = new FunctionNode("Exponential");
			node.Arguments.Add(expression);
			node.Arguments.Add(power);
			return new Expression { Node = node };
		}
		public static Expression Exponential(this Expression expression, int power)
		{
			var node = new FunctionNode("Exponential");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = power } });
			return new Expression { Node = node };
		}
		public static Expression Exponential(this Expression expression, double power)
		{
			var node = new FunctionNode("Exponential");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = power } });
			return new Expression { Node = node };
		}
		public static Expression Exponential(this Expression expression, decimal power)
		{
			var node = new FunctionNode("Exponential");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = power } });
			return new Expression { Node = node };
		}
		public static Expression Negate(this Expression expression)
		{
			// One-argument node. x.Negate() yields Negate(x) rather than a subtraction from zero.
			var node = new FunctionNode("Negate");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}

		// Relational
		public static Expression EqualTo(this Expression expression, Expression value)
		{
			// The comparison family pairs an Expression overload with a generic literal overload.
			// An argument whose static type is Expression binds to the non-generic one, because C#
			// prefers the non-generic candidate when both match exactly.
			var node = new FunctionNode("EqualTo");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression EqualTo<TValue>(this Expression expression, TValue value)
		{
			// An argument whose static type is not Expression, such as object holding an
			// Expression, binds here and is wrapped as a literal. A bare null cannot infer TValue,
			// so x.EqualTo(null) binds to the Expression overload and adds null as the argument.
			var node = new FunctionNode("EqualTo");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression GreaterThan(this Expression expression, Expression value)
		{
			// The receiver is the left operand. x.GreaterThan(3) yields GreaterThan(x, literal 3).
			var node = new FunctionNode("GreaterThan");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression GreaterThan<TValue>(this Expression expression, TValue value)
		{
			var node = new FunctionNode("GreaterThan");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression GreaterThanOrEqualTo(this Expression expression, Expression value)
		{
			// Same two-argument layout as GreaterThan. The name string alone encodes the inclusive
			// comparison.
			var node = new FunctionNode("GreaterThanOrEqualTo");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression GreaterThanOrEqualTo<TValue>(this Expression expression, TValue value)
		{
			var node = new FunctionNode("GreaterThanOrEqualTo");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression LessThan(this Expression expression, Expression value)
		{
			// LessThan and LessThanOrEqualTo follow the same receiver-first layout.
			var node = new FunctionNode("LessThan");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression LessThan<TValue>(this Expression expression, TValue value)
		{
			var node = new FunctionNode("LessThan");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression LessThanOrEqualTo(this Expression expression, Expression value)
		{
			var node = new FunctionNode("LessThanOrEqualTo");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression LessThanOrEqualTo<TValue>(this Expression expression, TValue value)
		{
			var node = new FunctionNode("LessThanOrEqualTo");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression NotEqualTo(this Expression expression, Expression value)
		{
			// Also receiver-first. Nothing here special-cases null literals, which are stored as
			// LiteralNode values like any other.
			var node = new FunctionNode("NotEqualTo");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression NotEqualTo<TValue>(this Expression expression, TValue value)
		{
			var node = new FunctionNode("NotEqualTo");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}

		// Text
		public static Expression Substring(this Expression expression, Expression index, Expression length)
		{
			// The receiver text comes first, then index, then length. The four overloads differ
			// only in which operands become int literals, and each always yields three arguments.
			var node = new FunctionNode("Substring");
			node.Arguments.Add(expression);
			node.Arguments.Add(index);
			node.Arguments.Add(length);
			return new Expression { Node = node };
		}
		public static Expression Substring(this Expression expression, Expression index, int length)
		{
			var node = new FunctionNode("Substring");
			node.Arguments.Add(expression);
			node.Arguments.Add(index);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = length } });
			return new Expression { Node = node };
		}
		public static Expression Substring(this Expression expression, int index, Expression length)
		{
			var node = new FunctionNode("Substring");
			node.Arguments.Add(expression);
			// The int index is stored as a literal in position 1. x.Substring(0, 3) yields
			// Substring(x, 0, 3).
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = index } });
			node.Arguments.Add(length);
			return new Expression { Node = node };
		}
		public static Expression Substring(this Expression expression, int index, int length)
		{
			var node = new FunctionNode("Substring");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = index } });
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = length } });
			return new Expression { Node = node };
		}
		public static Expression Replace(this Expression expression, Expression pattern, Expression value)
		{
			// The receiver is the source in position 0, the pattern is in position 1 and the
			// replacement in position 2. x.Replace("a", "b") yields Replace(x, "a", "b").
			var node = new FunctionNode("Replace");
			node.Arguments.Add(expression);
			node.Arguments.Add(pattern);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Replace(this Expression expression, Expression pattern, string value)
		{
			var node = new FunctionNode("Replace");
			node.Arguments.Add(expression);
			node.Arguments.Add(pattern);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Replace(this Expression expression, string pattern, Expression value)
		{
			var node = new FunctionNode("Replace");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = pattern } });
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Replace(this Expression expression, string pattern, string value)
		{
			var node = new FunctionNode("Replace");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = pattern } });
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Concat(this Expression expression, Expression value)
		{
			// A binary node. Chaining a.Concat(b).Concat(c) nests as Concat(Concat(a, b), c)
			// instead of making one node with three arguments.
			var node = new FunctionNode("Concat");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Concat(this Expression expression, string value)
		{
			var node = new FunctionNode("Concat");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Find(this Expression expression, Expression value)
		{
			// The receiver goes in position 0 and the searched-for value in position 1. The string
			// overload wraps that value as a literal.
			var node = new FunctionNode("Find");
			node.Arguments.Add(expression);
			node.Arguments.Add(value);
			return new Expression { Node = node };
		}
		public static Expression Find(this Expression expression, string value)
		{
			var node = new FunctionNode("Find");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = value } });
			return new Expression { Node = node };
		}
		public static Expression Left(this Expression expression, Expression length)
		{
			// Left and Right both take the receiver, then a length operand that becomes an int
			// literal in the int overloads.
			var node = new FunctionNode("Left");
			node.Arguments.Add(expression);
			node.Arguments.Add(length);
			return new Expression { Node = node };
		}
		public static Expression Left(this Expression expression, int length)
		{
			var node = new FunctionNode("Left");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = length } });
			return new Expression { Node = node };
		}
		public static Expression Right(this Expression expression, Expression length)
		{
			var node = new FunctionNode("Right");
			node.Arguments.Add(expression);
			node.Arguments.Add(length);
			return new Expression { Node = node };
		}
		public static Expression Right(this Expression expression, int length)
		{
			var node = new FunctionNode("Right");
			node.Arguments.Add(expression);
			node.Arguments.Add(new Expression { Node = new LiteralNode { Value = length } });
			return new Expression { Node = node };
		}
		public static Expression Length(this Expression expression)
		{
			// Length, Upper, Lower, LeftTrim and RightTrim are one-argument nodes distinguished
			// only by name.
			var node = new FunctionNode("Length");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Upper(this Expression expression)
		{
			var node = new FunctionNode("Upper");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Lower(this Expression expression)
		{
			var node = new FunctionNode("Lower");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression LeftTrim(this Expression expression)
		{
			var node = new FunctionNode("LeftTrim");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression RightTrim(this Expression expression)
		{
			var node = new FunctionNode("RightTrim");
			node.Arguments.Add(expression);
			return new Expression { Node = node };
		}
		public static Expression Trim(this Expression expression)
		{
			// No node named "Trim" is ever emitted. x.Trim() yields RightTrim(LeftTrim(x)), two
			// nested nodes, so code matching node names sees the two one-sided trims instead.
			return RightTrim(LeftTrim(expression));
		}
	}
}
