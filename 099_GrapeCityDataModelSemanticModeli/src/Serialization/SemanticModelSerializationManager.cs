/*
 * Builds the lookup table of surrogates that reads and writes a semantic model and everything
 * nested in it, and lets outside code plug in data source view readers and writers by provider
 * name. The constructor registers each surrogate in the base class table under its XML element
 * name, its object type or both. Surrogates then call GetSurrogate on this manager to find one
 * another by either key. Data source view handling is not a surrogate: SemanticModelSurrogate
 * casts its manager to this class and calls the two Resolve methods, which forward to whatever
 * handlers are attached to the internal events.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace GrapeCity.DataModel.SemanticModeling.Serialization;

/// <summary>
/// Provides methods to serialize and deserialize <see cref="SemanticModel"/> objects.
/// </summary>
public class SemanticModelSerializationManager : SerializationManager<SemanticModel>
{
    /// <summary>
    /// Element names for the collection surrogates that take their name as a constructor argument;
    /// the four attribute reference collection surrogates are told apart only by the name passed
    /// in.
    /// </summary>
    private const string IdentifyingAttributesProperty = "IdentifyingAttributes";
    private const string DefaultDetailAttributesProperty = "DefaultDetailAttributes";
    private const string DefaultAggregateAttributesProperty = "DefaultAggregateAttributes";
    private const string SortAttributesProperty = "SortAttributes";
    private const string SecurityFiltersProperty = "SecurityFilters";

    /// <summary>
    /// An attached handler receives the provider name and returns a reader for it; with no handler
    /// attached, a model's DataSourceView element is skipped on read.
    /// </summary>
    internal event ResolveEventHandler<IDataSourceViewReader>? DataSourceViewReaderResolve;

    /// <summary>
    /// Counterpart for writing; with no handler attached, or one that returns null, the model's
    /// data source view is left out of the output.
    /// </summary>
    internal event ResolveEventHandler<IDataSourceViewWriter>? DataSourceViewWriterResolve;

    /// <summary>
    /// Initializes a new instance of the <see cref="SemanticModelSerializationManager"/> class.
    /// </summary>
    public SemanticModelSerializationManager()
    {
        // Each key goes into a Hashtable, whose Add throws ArgumentException on a repeated key, so
        // each element name and each object type may be registered only once across this list;
        // reusing either makes construction fail.
        AddSurrogate(new ArgumentCollectionSurrogate(this));
        // These per-name collection surrogates are keyed only by element name, so a lookup by
        // object type never returns them; they are reached when a reader meets the matching
        // element.
        AddSurrogateByElementName(new AttributeReferenceCollectionSurrogate(this, IdentifyingAttributesProperty));
        AddSurrogateByElementName(new AttributeReferenceCollectionSurrogate(this, DefaultDetailAttributesProperty));
        AddSurrogateByElementName(new AttributeReferenceCollectionSurrogate(this, DefaultAggregateAttributesProperty));
        AddSurrogateByElementName(new SortAttributeCollectionSurrogate(this, SortAttributesProperty));
        AddSurrogateByElementName(new AttributeReferenceCollectionSurrogate(this, SecurityFiltersProperty));
        AddSurrogateByElementName(new EntityParameterCollectionSurrogate(this));
        AddSurrogate(new AttributeReferenceNodeSurrogate(this));
        // Keyed only by object type, so this surrogate is found when writing an object of that
        // type but never by element name while reading.
        AddSurrogateByObjectType(new AttributeReferencePathSurrogate(this));
        AddSurrogate(new AttributeReferenceSurrogate(this));
        AddSurrogate(new EntityParameterSurrogate(this));
        AddSurrogate(new ValidValuesSurrogate(this));
        AddSurrogate(new LookupReferenceSurrogate(this));
        AddSurrogate(new ParameterValueCollectionSurrogate(this));
        AddSurrogate(new ParameterValueSurrogate(this));
        AddSurrogate(new AttributeSurrogate(this));
        AddSurrogate(new CalculatedAttributeCollectionSurrogate(this));
        AddSurrogate(new ColumnBindingSurrogate(this));
        AddSurrogate(new CustomPropertyCollectionSurrogate(this));
        AddSurrogate(new CustomPropertySurrogate(this));
        AddSurrogate(new DetailCollectionSurrogate(this));
        AddSurrogate(new EntityCollectionSurrogate(this));
        AddSurrogate(new EntityReferenceNodeSurrogate(this));
        AddSurrogate(new EntitySurrogate(this));
        AddSurrogateByObjectType(new ExpressionPathSurrogate(this));
        AddSurrogate(new ExpressionSurrogate(this));
        AddSurrogate(new FieldCollectionSurrogate(this));
        AddSurrogate(new FieldFolderItemSurrogate(this));
        AddSurrogate(new FunctionNodeSurrogate(this));
        AddSurrogate(new GroupingCollectionSurrogate(this));
        AddSurrogate(new GroupingSurrogate(this));
        AddSurrogate(new HiddenFieldCollectionSurrogate(this));
        AddSurrogate(new HierarchyCollectionSurrogate(this));
        AddSurrogate(new HierarchySurrogate(this));
        AddSurrogate(new InheritanceSurrogate(this));
        AddSurrogate(new ItemCollectionSurrogate(this));
        AddSurrogate(new LinguisticsSurrogate(this));
        AddSurrogate(new LiteralNodeSurrogate(this));
        AddSurrogate(new MeasureCollectionSurrogate(this));
        AddSurrogate(new MeasureGroupCollectionSurrogate(this));
        AddSurrogate(new MeasureGroupSurrogate(this));
        AddSurrogate(new ModelItemSurrogate(this));
        AddSurrogate(new NullNodeSurrogate(this));
        AddSurrogate(new ParameterCollectionSurrogate(this));
        AddSurrogate(new ParameterReferenceNodeSurrogate(this));
        AddSurrogate(new ParameterSurrogate(this));
        AddSurrogate(new PerspectiveCollectionSurrogate(this));
        AddSurrogate(new PerspectiveSurrogate(this));
        AddSurrogate(new RecursionSurrogate(this));
        AddSurrogate(new RelationBindingSurrogate(this));
        AddSurrogate(new RolePathItemSurrogate(this));
        AddSurrogate(new RoleSurrogate(this));
        AddSurrogate(new SemanticModelSurrogate(this));
        AddSurrogate(new SemanticQuerySurrogate(this));
        AddSurrogate(new SortAttributeSurrogate(this));
        AddSurrogate(new SortFieldCollectionSurrogate(this));
        AddSurrogate(new SortFieldSurrogate(this));
        AddSurrogate(new SubtotalSetCollectionSurrogate(this));
        AddSurrogate(new SubtotalSetSurrogate(this));
        AddSurrogate(new SubtotalSetGroupingCollectionSurrogate(this));
        AddSurrogate(new SubtotalSetGroupingItemSurrogate(this));
        AddSurrogate(new SubtotalSetMeasureCollectionSurrogate(this));
        AddSurrogate(new SubtotalSetMeasureItemSurrogate(this));
        AddSurrogate(new TableBindingSurrogate(this));
        AddSurrogate(new VariationCollectionSurrogate(this));
        AddSurrogate(new DataSourceCollectionSurrogate(this));
    }

    /// <summary>
    /// Registers under both keys, so the surrogate is found by element name while reading and by
    /// the object's runtime type while writing.
    /// </summary>
    private void AddSurrogate(Surrogate<SemanticModel> surrogate)
    {
        AddSurrogateByElementName(surrogate);
        AddSurrogateByObjectType(surrogate);
    }

    internal IDataSourceViewReader? ResolveDataSourceViewReader(string provider)
    {
        if (this.DataSourceViewReaderResolve == null)
        {
            return null;
        }

        // Invoking the event calls every attached handler in order, and the result is the one
        // returned by the last handler; SemanticModelSurrogate treats a null result the same as
        // having no handler.
        return this.DataSourceViewReaderResolve(this, new ResolveEventArgs(provider));
    }

    internal IDataSourceViewWriter? ResolveDataSourceViewWriter(string provider)
    {
        if (this.DataSourceViewWriterResolve == null)
        {
            return null;
        }

        return this.DataSourceViewWriterResolve(this, new ResolveEventArgs(provider));
    }
}
