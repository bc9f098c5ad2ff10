using System;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;

namespace GrapeCity.Enterprise.Server.Semantic.Core.Servicing
{
    /// <summary>
    /// Represents the service which is used to evaluate <see cref="Expression"/> object.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "Core"
        , fileName: "EvaluationService.cs")]
    internal interface IEvaluationService
    {
        /// <summary>
        /// Evaluates the specified expression and returns its value as a <see cref="System.Object"/> that is <see langword="null"/>
        /// if the evaluation result is <see langword="null"/>.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <returns>The evaluation result of the specified expression as a <see cref="System.Object"/> that is <see langword="null"/>
        /// if the evaluation result is <see langword="null"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="expression" /> is <see langword="null" />.</exception>
        object Evaluate(Expression expression);

        /// <summary>
        /// Evaluates the specified expression and returns its value as a <see cref="System.Object"/> that is equal to the specified default
        /// value if the evaluation result is <see langword="null"/>.
        /// </summary>
        /// <param name="expression">The expression to evaluate.</param>
        /// <param name="defaultValue">Optional. The default value to return if the evaluation result is <see langword="null"/>.</param>
        /// <returns>The evaluation result of the specified expression as a <see cref="System.Object"/> that is equal to the specified default
        /// value if the evaluation result is <see langword="null"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="expression" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException"><paramref name="defaultValue" /> has the default value <see langword="null" /> and
        /// its type is a reference type or a nullable value type.</exception>
        object Evaluate(Expression expression, object defaultValue);
    }
}
