namespace Enterprise.Framework.DomainModel.Specifications
{
    /// <summary>
    /// Holds the two operands of a binary rule; subclasses rebuild the combined expression on each
    /// GetExpression call from the current Left and Right.
    /// </summary>
    internal abstract class CompositeSpecification<TEntity> : Specification<TEntity>, ICompositeSpecification<TEntity> where TEntity : class
    {
        /// <summary>
        /// Create a new composite specification.
        /// </summary>
        /// <param name="left">The left specification.</param>
        /// <param name="right">The right specification.</param>
        public CompositeSpecification(ISpecification<TEntity> left, ISpecification<TEntity> right)
        {
            // Operands are stored as given and not checked for null; the And, Or and AndNot
            // helpers never pass a null right side.
            Left = left;
            Right = right;
        }

        /// <summary>
        /// Gets the left side specification.
        /// </summary>
        public ISpecification<TEntity> Left { get; private set; }

        /// <summary>
        /// Gets the right side specification.
        /// </summary>
        public ISpecification<TEntity> Right { get; private set; }
    }
}
