/*
 * Three enums shared by the game: the attributes a level can boost, a base's selection state, and
 * kinds of goods. The first member of each is its default zero value.
 */
namespace VirusGame
{
    /// <summary>
    /// 属性类型(关卡配置的attribute)
    /// </summary>
    public enum AttributeType
    {
        Null,
        Speed,
        Defense,
        Strength,
        Breed
    }

    /// <summary>
    /// 据点选中状态
    /// </summary>
    public enum SelectType
    {
        None,
        Above,
        Choose,
        Operate
    }

    /// <summary>
    /// 物品类型
    /// </summary>
    public enum GoodsType
    {
        None,
        Score,
        Gold,
        Consume,
        DressUp,
        TiLi
    }
}
