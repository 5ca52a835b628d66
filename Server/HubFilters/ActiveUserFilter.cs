/*
 * SignalR hub filter that writes each invoked method name and the caller's principal to the
 * console before passing the call on.
 */
namespace Server.HubFilters;

public class ActiveUserFilter : IHubFilter
{
    private string[] _ignoreMethods = ["Auth_Login"];
    
	public async ValueTask<object> InvokeMethodAsync(HubInvocationContext invocationContext, Func<HubInvocationContext, ValueTask<object>> next)
	{
		// Auth_Login skips the logging but is still invoked like any other call.
		if (_ignoreMethods.Contains(invocationContext.HubMethodName)) return await next(invocationContext);
		
		var user = invocationContext.Context.User;
		Console.WriteLine($"ActiveUserFilter.InvokeMethodAsync ({invocationContext.HubMethodName}): {user}");
		return await next(invocationContext);
	}
}
