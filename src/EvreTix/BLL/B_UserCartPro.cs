namespace EvreTix.BLL
{
    /// <summary>Constructed by the pages, never called: nothing more is needed.</summary>
    public class B_UserCartPro { }
}
