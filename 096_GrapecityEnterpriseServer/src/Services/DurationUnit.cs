/*
 * Units for a duration; Forever is the last member, value 5, after Years.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public enum DurationUnit
    {
        Hours, Days, Weeks, Months, Years, Forever
    }
}
