namespace QuabeZo.Shared.Models
{
    /// <summary>
    /// Kind of object a role is authorized for (RoleAuthorizationObject).
    /// </summary>
    public enum AuthorizationObjectType
    {
        None = 0
    }
}
