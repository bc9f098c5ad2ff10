/*
 * Scores an attribute from its semantic data type together with its column's CLR type and size,
 * using five configurable scores that all default to zero.
 */
using System;
using GrapeCity.DataModel.RelationalProvider.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools
{
    using Attribute=GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

    class DataTypeScorer : AttributeScorer
    {
        #region Private members

        private int _guidScore;

        private int _numericScore;

        private int _integerScore;

        private int _stringScore;

        private int _blobScore;

        #endregion

        #region Public properties

        public int GuidScore
        {
            get { return _guidScore; }
            set { _guidScore = value; }
        }

        public int NumericScore
        {
            get { return _numericScore; }
            set { _numericScore = value; }
        }

        public int IntegerScore
        {
            get { return _integerScore; }
            set { _integerScore = value; }
        }

        public int StringScore
        {
            get { return _stringScore; }
            set { _stringScore = value; }
        }

        public int BlobScore
        {
            get { return _blobScore; }
            set { _blobScore = value; }
        }

        #endregion

        #region Public methods

        public override int Score(Attribute attribute, Column column)
        {
            // Guid columns are checked first, so they get GuidScore whatever data type the
            // attribute has.
            if (column.Type == typeof(Guid))
            {
                return _guidScore;
            }

            // Any data type not listed below, such as Date or Boolean, scores zero.
            switch (attribute.DataType)
            {
                // Float and Number (Integer, as integer columns are typed) share one score.
                case SemanticModeling.Definition.DataType.Float:
                case SemanticModeling.Definition.DataType.Number:
                    return _numericScore;

                case SemanticModeling.Definition.DataType.Text:
                    // A negative size or one above 1000 counts as large. For example, sizes of -1
                    // and 4000 get BlobScore, while 255 and exactly 1000 get StringScore.
                    return column.Size < 0 || column.Size > 1000 ? _blobScore : _stringScore;

                case SemanticModeling.Definition.DataType.Variant:
                    // A Variant column scores only when it is large; a small Variant column scores
                    // zero.
                    return column.Size < 0 || column.Size > 1000 ? _blobScore : 0;
            }

            return 0;
        }

        #endregion
    }
}
