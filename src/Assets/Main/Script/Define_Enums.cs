/// <summary>
/// Define 的枚举部分
/// </summary>
public partial class Define
{
    //标签
    public enum Tag
    {
    }

    //音效分类
    public enum SE_Type
    {
    }

    //图标分类
    public enum Icon_Type
    {
    }

    //技能索引
    public enum Skill
    {
        Hand,
    }

    //蚊子索引
    public enum Mosquito_Index
    {
        Final_Boss_1,
    }
}
