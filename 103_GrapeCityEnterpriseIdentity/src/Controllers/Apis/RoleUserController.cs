namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
}
