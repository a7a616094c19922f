namespace LightBarAPP
{
    public enum ProjectID
    {
        /// <summary>
        /// None is 0, so an unassigned ProjectID defaults to it.
        /// </summary>
        None = 0,
        GI = 1,
        GJ = 2,
        GK = 3,
    }
}
