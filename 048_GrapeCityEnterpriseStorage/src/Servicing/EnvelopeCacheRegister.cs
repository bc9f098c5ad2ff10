/*
 * Stores, per entity type and cache key name, the expressions that compute a string cache key from
 * an Envelope. The register writes into a dictionary supplied by its creator, so every register
 * built on that dictionary shares one set of registrations. Each key expression is wrapped in an
 * EnvelopeCharacterEquationBuilder, which keeps three forms of it: the compiled key function, a
 * compiled two-argument equality test, and a factory for "key == value" expression trees.
 */
using System.Linq.Expressions;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
///     POCO模型的Envelope缓存注册器
/// </summary>
/// <typeparam name="TEntity"></typeparam>
internal class EnvelopeCacheRegister<TEntity> : IEnvelopeCacheRegister<TEntity>
{
    /// <summary>
    /// Outer key is the entity type; inner key is the cache key name, mapped to one or more key
    /// builders.
    /// </summary>
    private readonly Dictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>> _registrations;

    public EnvelopeCacheRegister(
        Dictionary<Type, Dictionary<string, EnvelopeCharacterEquationBuilder[]>> registrations)
    {
        _registrations = registrations;
    }

    public IEnvelopeCacheRegister<TEntity> RegisterCustomCache(string cacheKeyName,
        Expression<Func<Envelope<TEntity>, string>> keyValueCalculator)
    {
        // Creates the per-type map on first use. Registering an existing cache key name replaces
        // its earlier builders.
        if (!_registrations.TryGetValue(typeof(TEntity), out var registration))
        {
            registration = new Dictionary<string, EnvelopeCharacterEquationBuilder[]>();
            _registrations[typeof(TEntity)] = registration;
        }

        var calculator = new EnvelopeCharacterEquationBuilder();
        calculator.SetPredicate(keyValueCalculator);
        registration[cacheKeyName] = new[] { calculator };
        return this;
    }

    public IEnvelopeCacheRegister<TEntity> RegisterCustomCache(string cacheKeyName,
        params Expression<Func<Envelope<TEntity>, string>>[] keyValueCalculators)
    {
        if (!_registrations.TryGetValue(typeof(TEntity), out var registration))
        {
            registration = new Dictionary<string, EnvelopeCharacterEquationBuilder[]>();
            _registrations[typeof(TEntity)] = registration;
        }

        // An empty params array stores an empty builder array under the name.
        registration[cacheKeyName] = new EnvelopeCharacterEquationBuilder[keyValueCalculators.Length];
        for (var i = 0; i < keyValueCalculators.Length; i++)
        {
            var expression = keyValueCalculators[i];
            var compiled = new EnvelopeCharacterEquationBuilder();
            compiled.SetPredicate(expression);
            registration[cacheKeyName][i] = compiled;
        }

        return this;
    }

    public IEnvelopeCacheRegister<TEntity> RegisterStandardCache()
    {
        if (!_registrations.TryGetValue(typeof(TEntity), out var registration))
        {
            registration = new Dictionary<string, EnvelopeCharacterEquationBuilder[]>();
            _registrations[typeof(TEntity)] = registration;
        }

        // The standard cache is keyed by name "Id" and uses the envelope's Id as the key value.
        Expression<Func<Envelope<TEntity>, string>> exp = env => env.Id;
        var calculator = new EnvelopeCharacterEquationBuilder();
        calculator.SetPredicate(exp);
        registration["Id"] = new[] { calculator };
        return this;
    }
}

/// <summary>
///     Envelope 配置构建器
/// </summary>
internal class EnvelopeCharacterEquationBuilder
{
    /// <summary>
    /// The three fields are set together by SetPredicate and stay null until it is called. The
    /// other public methods must be called only afterwards, and with the same TEntity, or the casts
    /// fail.
    /// </summary>
    private object? _compiledKeyCalculator;
    private object? _compiledPredicate;
    private Func<string, Expression>? _expressionBuilder;

    public void SetPredicate<TEntity>(Expression<Func<Envelope<TEntity>, string>> valueBuilder)
    {
        _expressionBuilder = compareTo => BuildExpression(compareTo, valueBuilder);
        _compiledPredicate = BuildPredicateFunc(valueBuilder);
        _compiledKeyCalculator = valueBuilder.Compile();
    }

    public bool FuncEqualsTo<TEntity>(Envelope<TEntity> envelope, string value)
    {
        return ((Func<Envelope<TEntity>, string, bool>)_compiledPredicate!)(envelope, value);
    }

    public Expression<Func<Envelope<TEntity>, bool>> GetPredicateExpression<TEntity>(string value)
    {
        return (Expression<Func<Envelope<TEntity>, bool>>)_expressionBuilder!(value);
    }

    public string FuncComputeKeyValue<TEntity>(Envelope<TEntity> envelope)
    {
        return ((Func<Envelope<TEntity>, string>)_compiledKeyCalculator!)(envelope);
    }

    /// <summary>
    /// Reuses the key lambda's own parameter, so for env =&gt; env.Id and "abc" the result is env
    /// =&gt; env.Id == "abc", still an expression tree.
    /// </summary>
    private static Expression<Func<Envelope<TEntity>, bool>> BuildExpression<TEntity>(string compareTo,
        Expression<Func<Envelope<TEntity>, string>> valueBuilder)
    {
        var arg0 = valueBuilder.Parameters.First();
        var right = Expression.Constant(compareTo);
        // For strings, Expression.Equal uses the string equality operator, which compares by
        // value.
        var body = Expression.Equal(valueBuilder.Body, right);
        return Expression.Lambda<Func<Envelope<TEntity>, bool>>(body, arg0);
    }

    /// <summary>
    /// Builds (env, s) =&gt; body == s and compiles it once, so FuncEqualsTo can test a value
    /// without building a tree per call.
    /// </summary>
    private static Func<Envelope<TEntity>, string, bool> BuildPredicateFunc<TEntity>(
        Expression<Func<Envelope<TEntity>, string>> valueBuilder)
    {
        var arg1 = Expression.Parameter(typeof(string));

        var arg0 = valueBuilder.Parameters.First();
        var body0 = Expression.Equal(valueBuilder.Body, arg1);

        var body = Expression.Lambda<Func<Envelope<TEntity>, string, bool>>(body0, arg0, arg1);
        return body.Compile();
    }
}
