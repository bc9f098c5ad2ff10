/*
 * Cardinality choices. Multiple and MultipleChoice equal Many (1), and the values from
 * MultipleStrict on start at 12.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

public enum Cardinality
{
	One,
	Many,
	OptionalOne,
	OptionalMany,
	ZeroOrOne,
	ZeroOrMany,
	OneToOne,
	OneToMany,
	ManyToOne,
	OneToZeroOrOne,
	Multiple = Many,
	MultipleChoice = Many,
	MultipleStrict = 12,
	ManyRequired,
	OneOrMore,
	ApproximateToOne,
	ExactlyOne
}
