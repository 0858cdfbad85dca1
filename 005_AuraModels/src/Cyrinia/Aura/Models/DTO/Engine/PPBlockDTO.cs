namespace Cyrinia.Aura.Models.DTO.Engine;

/// <summary>
/// Упрощенный блок, непосредственно участвующий в обработке и отправке данных
/// </summary>
public class PPBlockDTO
{
    /// <summary>
    /// Тип блока
    /// </summary>
    public BlockTypeDiscriminator BlockTypeDiscriminator { get; }

    /// <summary>
    /// Указатель на блок в ином контексте
    /// </summary>
    public object Value { get; }

    /// <summary>
    /// Nothing checks that Value's runtime type matches the discriminator, so consumers must cast
    /// by BlockTypeDiscriminator themselves.
    /// </summary>
    public PPBlockDTO(BlockTypeDiscriminator blockTypeDiscriminator, object value)
    {
        BlockTypeDiscriminator = blockTypeDiscriminator;
        Value = value;
    }
}
