using Mapster;

namespace Fenvanex.Framework.Net.UI.Core.Mapping
{
    /// <summary>
    /// Fondation pour les profils de mapping Mapster spécifiques à la couche UI.
    /// </summary>
    public abstract class BaseMappingProfile : IRegister
    {
        /// <summary>
        /// Empty hook so derived profiles can be created by Mapster scanning.
        /// </summary>
        protected BaseMappingProfile()
        {
            
        }

        /// <summary>
        /// Overrides add type mappings; the base registers none.
        /// </summary>
        public virtual void Register(TypeAdapterConfig config)
        {
        }
    }
}
