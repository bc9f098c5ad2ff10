namespace GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools {
	/// <summary>
	/// Абстрактный класс ограничений свойств.
	/// </summary>
	/// <typeparam name="TTarget"> Тип, к которомку применяется ограничение.</typeparam>
	public abstract class Restriction<TTarget> {
		/// <summary>
		/// Проверяет, удовлетворяет ли данное свойство какому-нибудь из ограничений.
		/// </summary>
		/// <param name="target"> Проверяемый объект.</param>
		/// <returns><see langword="true"/> если проверяемое свойство удовлетворяет какому-нибудь из ограничений, иначе <see langword="false"/>.</returns>
		public abstract bool Matches(TTarget target);
	}
}
