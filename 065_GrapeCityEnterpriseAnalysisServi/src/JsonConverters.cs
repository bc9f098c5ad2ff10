/*
 * Polymorphic JSON readers for the interface-typed members of the query model. Each converter
 * buffers the whole JSON object, reads its "type" property to choose a concrete class, and then
 * populates that instance from the buffered object with the calling serializer. Nested interface
 * members are therefore resolved by whatever converters that serializer carries. Three converters
 * switch on exact strings, while FilterByConverter switches on a numeric code. A type the switch
 * does not list throws NotSupportedException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    class CalcFilterConverter : CustomCreationConverter<ICalcFilter>
    {
        /// <summary>
        /// Create cannot choose a class without seeing the JSON, so it throws. ReadJson below does
        /// the creation and never calls this method.
        /// </summary>
        public override ICalcFilter Create(Type objectType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps "rank" to RankValueFilter and "identity" to IdentityValueFilter. Any other string,
        /// including a missing type that converts to null, throws NotSupportedException. The "type"
        /// lookup uses the exact name.
        /// </summary>
        private ICalcFilter CreateImpl(Type objectType, JObject jObject)
        {
            switch ((string)jObject.Property("type"))
            {
                case "rank":
                    return new RankValueFilter();
                case "identity":
                    return new IdentityValueFilter();
                default:
                    throw new NotSupportedException();

            }
        }

        /// <summary>
        /// The object is loaded first because the class depends on its type field. Loading uses up
        /// the reader, so Populate reads from a new reader over the same JObject. Nested FilterBy
        /// or Value members are resolved only if the serializer passed in holds the needed
        /// converters.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            var target = CreateImpl(objectType, jObject);

            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }
    }

    class CalcValueConverter : CustomCreationConverter<ICalcValue>
    {
        public override ICalcValue Create(Type objectType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each case string equals the EnumMember name of a CalculationTypeEnum member; for
        /// example, "dateTimeOffset" gives DateOffsetValue. Kinds not listed here, such as Window
        /// or PercentageRank, throw.
        /// </summary>
        private ICalcValue CreateImpl(Type objectType, JObject jObject)
        {
            switch ((string)jObject.Property("type"))
            {
                case "accumulation":
                    return new AccumulationValue();
                case "aggregation":
                    return new AggregationValue();
                case "percentage":
                    return new PercentValue();
                case "rank":
                    return new RankValue();
                case "dateTimeOffset":
                    return new DateOffsetValue();
                case "identity":
                    return new IdentityValue();

                default:
                    throw new NotSupportedException();

            }
        }

        /// <summary>
        /// Uses the same buffer-then-populate steps as CalcFilterConverter. Populate also sets Type
        /// from the same string, through StringEnumConverter.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            var target = CreateImpl(objectType, jObject);

            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }
    }

    class FilterByConverter : CustomCreationConverter<IFilterBy>
    {
        public override IFilterBy Create(Type objectType)
        {
            throw new NotSupportedException();
        }

        private IFilterBy CreateImpl(Type objectType, JObject jObject)
        {
            // The type must be a JSON number matching a FilterByTypeEnum code. For example, 21
            // (Greater) gives FilterByRange and 32 (Contain) gives FilterByWildcard. A missing
            // type fails in the int conversion, and an unlisted code such as 40 throws
            // NotSupportedException.
            switch ((FilterByTypeEnum)(int)jObject.Property("type"))
            {
                case FilterByTypeEnum.Exact:
                    return new FilterByExact();
                case FilterByTypeEnum.Range:
                case FilterByTypeEnum.Greater:
                case FilterByTypeEnum.Less:
                    return new FilterByRange();
                case FilterByTypeEnum.StartWith:
                case FilterByTypeEnum.EndWith:
                case FilterByTypeEnum.Contain:
                case FilterByTypeEnum.MatchWord:
                    return new FilterByWildcard();

                default:
                    throw new NotSupportedException();

            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            var target = CreateImpl(objectType, jObject);

            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }
    }

    class OrderByConverter : CustomCreationConverter<IOrderBy>
    {
        public override IOrderBy Create(Type objectType)
        {
            throw new NotSupportedException();
        }

        private IOrderBy CreateImpl(Type objectType, JObject jObject)
        {
            // "auto", "manual" and "value" pick the three OrderBy classes; any other string throws
            // NotSupportedException.
            switch ((string)jObject.Property("type"))
            {
                case "auto":
                    return new OrderByAuto();
                case "manual":
                    return new OrderByManual();
                case "value":
                    return new OrderByValue();

                default:
                    throw new NotSupportedException();

            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);

            var target = CreateImpl(objectType, jObject);

            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }
    }
}
