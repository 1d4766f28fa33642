namespace EvreTix.BLL
{
    /// <summary>页面中创建,未调用其成员</summary>
    public class B_GradeOption { }
}
