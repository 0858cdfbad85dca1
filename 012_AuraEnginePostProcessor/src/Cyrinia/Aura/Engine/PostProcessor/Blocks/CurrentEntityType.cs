/*
 * A post-processor block recording one entity type, fixed when built and exposed read-only to
 * later processing.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    public class CurrentEntityType : PPBlock
    {
        private readonly EntityType _entityType;

        public EntityType EntityType => _entityType;

        public CurrentEntityType(EntityType entityType)
        {
            _entityType = entityType;
        }
    }
}
