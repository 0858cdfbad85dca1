using System;
using System.Linq;
using System.Reflection;
using Cyrinia.Aura.Models;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.ValueGeneric;
using devDept.Eyeshot;

namespace Aura.CORE
{
    /// <summary>
    /// Extension of <see cref="MaskRule"/>
    /// </summary>
    public class MaskRuleExt : MaskRule
    {
        private bool _isSelected;
        /// <summary>
        /// Entity of model. Uses for visualisation
        /// </summary>
        public EntityModel EntityModel { get; private set; }
        /// <summary>
        /// Is <see cref="MaskRuleExt"/> was selected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged();  }
        }
        /// <summary>
        /// Extended constructor
        /// </summary>
        /// <param name="maskRule">Model data as <see cref="MaskRule"/></param>
        /// <param name="layer">Layer, where model will placed</param>
        public MaskRuleExt(MaskRule maskRule, Layer layer) : base(maskRule)
        {
            // Built from the Model, ModelName and ModelType strings that base(maskRule) has just
            // copied. The GUID is copied too so the extension keeps the source rule's identity.
            EntityModel = new EntityModel(Model, ModelName, ModelType, layer);
            GUID = maskRule.GUID;
        }
        /// <summary>
        /// Extended constructor from <see cref="MaskRuleExt"/>
        /// </summary>
        /// <param name="maskRuleExt">Source <see cref="MaskRuleExt"/></param>
        /// <param name="parentGuid">Parent <see cref="Guid"/></param>
        /// <param name="isTemp">Is <see cref="MaskRuleExt"/> temporary</param>
        public MaskRuleExt(MaskRuleExt maskRuleExt, Guid parentGuid, bool isTemp) : base(maskRuleExt, parentGuid, isTemp)
        {
            // The entity is cloned so edits to this rule's geometry do not reach the source rule.
            EntityModel = (EntityModel)maskRuleExt.EntityModel.Clone();
        }
        /// <summary>
        /// Constructor from parameters
        /// </summary>
        /// <param name="entityModel"><see cref="EntityModel"/></param>
        /// <param name="layerIndex">Index of layer</param>
        /// <param name="priority">Priority of <see cref="MaskRule"/></param>
        /// <param name="profile">Profile</param>
        /// <param name="parentGuid">Parent GUID</param>
        /// <param name="isTemp">Is <see cref="MaskRuleExt"/> temporary</param>
        public MaskRuleExt(EntityModel entityModel, int layerIndex, int priority, ProfileSettings profile,
            Guid parentGuid, bool isTemp)
            : base(priority, layerIndex, profile, parentGuid, isTemp)
        {
            EntityModel = (EntityModel)entityModel.Clone();
        }
        /// <summary>
        /// Constructor from <see cref="MaskRuleExt"/> and <see cref="MaskRule"/>
        /// </summary>
        /// <param name="entityModel"><see cref="EntityModel"/></param>
        /// <param name="layerIndex">Index of layer</param>
        /// <param name="priority">Mask priority</param>
        /// <param name="partMask">Mask to pull the properties</param>
        /// <param name="parentGuid">Parent GUID</param>
        /// <param name="isTemp">Is <see cref="MaskRuleExt"/> temporary</param>
        public MaskRuleExt(EntityModel entityModel, int layerIndex, int priority, MaskRule partMask, Guid parentGuid, bool isTemp) :
            base(parentGuid, isTemp)
        {
            EntityModel = (EntityModel)entityModel.Clone();
            LayerIndex = layerIndex;
            Priority = priority;

            // Copies every DataName-marked property from partMask into both the base and total
            // value. Properties that are not IValueDB on partMask, or are null on this rule, are
            // left unchanged.
            foreach (PropertyInfo propInfo in GetType().GetProperties().Where(x => x.GetCustomAttributes(typeof(DataNameAttribute), true).Any()).ToList())
            {
                var value = propInfo.GetValue(partMask) as IValueDB;
                if (value != null)
                {
                    var source = (IValueDB)propInfo.GetValue(this);
                    source?.SetBaseValue(value);
                    source?.SetTotalValue(value);
                }
            }

            // Runs after the property copy so it works on the values taken from partMask. Only
            // then is the MaskType change handler attached.
            SyncEdition();
            MaskType.PropertyChanged += OnMaskTypeOnPropertyChanged;
        }

        /// <summary>
        /// Convert to <see cref="MaskRule"/>
        /// </summary>
        /// <returns>Converted <see cref="MaskRule"/></returns>
        public MaskRule ToMaskRule()
        {
            // Writes the entity state back into the serialized fields and returns this same
            // instance, not a copy.
            ModelType = EntityModel.ModelType.ToString();
            ModelName = EntityModel.Name;
            Model = EntityModel.ConvertEntityToString();
            return this;
        }

        public override bool EqualsWithoutTemp(object obj)
        {
            // IsSelected counts toward equality. If the base comparison passes, obj must be a
            // MaskRuleExt or the cast throws InvalidCastException.
            return base.EqualsWithoutTemp(obj) && EntityModel.Equals(((MaskRuleExt)obj).EntityModel) &&
                   IsSelected == ((MaskRuleExt)obj).IsSelected;
        }
    }
}
