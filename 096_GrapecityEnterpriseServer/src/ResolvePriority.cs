/// <summary>
/// Names six resolve options drawn from database, session, document type and name.
/// </summary>
public enum ResolvePriority
{
    DbDocType,
    DbName,
    SessionDocType,
    SessionName,
    DbDirectWithoutRev,
    DbDirect
}
