/*
 * Holds a streaming dataset's columns, residence time and unit, push-data token and dataset id,
 * and can copy itself through ICloneable.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
   using System;
   using System.Collections.Generic;
   using System.Linq;

   public class StreamingDatasetModel : ICloneable
   {
      public List<Column> Columns { get; set; }

      public Int64 ResidenceTime { get; set; }
      public string ResidenceTimeUnit { get; set; }
      public string PushDataToken { get; set; }
      public string DatasetId { get; set; }

      #region 2021.08.26

      /// <summary>
      /// 克隆指定实例
      /// </summary>
      /// <returns>克隆实例</returns>
      public virtual object Clone()
      {
         // Each Column is copied through Column.Clone, so editing the columns of the clone leaves
         // the original's columns unchanged; a null Columns list stays null because of the ?.
         // operator.
         return new StreamingDatasetModel()
         {
            Columns = this.Columns?.Select(c => c.Clone()).Cast<Column>().ToList(),
            ResidenceTime = this.ResidenceTime,
            ResidenceTimeUnit = this.ResidenceTimeUnit,
            PushDataToken = this.PushDataToken,
            DatasetId = this.DatasetId,
         };
      }

      #endregion 
   }
}
