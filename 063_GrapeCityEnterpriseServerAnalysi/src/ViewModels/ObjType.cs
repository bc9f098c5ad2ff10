/*
 * Kind of object referred to: Entity (value 0) or Attribute (value 1).
 */
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ViewModels
{
  internal enum ObjType
  {
    Entity,//0
    Attribute
  }
}
