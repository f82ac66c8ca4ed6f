namespace Fenvanex.Framework.Net.WebApi.Core.Model
{
    /// <summary>
    /// Corps JSON d'une réponse d'erreur de l'API.
    /// </summary>
    public record ErrorMessage(string Message);

    /// <summary>
    /// Corps JSON d'une réponse de succès sans données.
    /// </summary>
    public record OkMessage(string Message);
}
