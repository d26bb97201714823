/*
 * Signs in through LoginUserProvider, prints the account tree recursively, reads one set point's
 * state and signs out, awaiting each request through Run. Run subscribes to a provider's events
 * before starting it, so a quick reply is not missed, and turns RequestComplete into a task.
 */
using System;
using System.Threading.Tasks;
using EldeLio.Events;
using EldeLio.Http;
using EldeLio.Models.AdminObjects;
using EldeLio.Providers;

// Signs in to the portal, prints the account tree and one set point's state, signs out.
// Usage: PortalClient <portal base URL> <user> <password> [account id]
static class Program
{
    static Task<ResponseDataEventArgs<T>> Run<T>(ProviderBase<T> provider, Action start)
    {
        var done = new TaskCompletionSource<ResponseDataEventArgs<T>>();
        provider.Feedback += (s, e) => Console.WriteLine("! " + e.Message);
        // SetResult throws if RequestComplete is raised a second time; each provider here is
        // created for one request only.
        provider.RequestComplete += (s, e) => done.SetResult(e);
        start();
        return done.Task;
    }

    static void Print(HBContainerTree tree, string indent)
    {
        Console.WriteLine(indent + tree.HBContainer?.DescriptionID);
        // A null list is replaced by an empty one, so missing points or subcontainers print
        // nothing.
        foreach (var sp in tree.SPointDetailsList ?? new())
            Console.WriteLine($"{indent}  point {sp.SPointPkey} {sp.SP?.Description}: {sp.GetCurrentTempState()}");
        foreach (var sub in tree.HBSubContainerTreesList ?? new())
            Print(sub, indent + "  ");
    }

    static async Task<int> Main(string[] args)
    {
        LibSettings.PortalBaseUrl = args[0];
        // Without a fourth argument the account id is 42; a non-numeric one makes long.Parse
        // throw.
        long account = args.Length > 3 ? long.Parse(args[3]) : 42;
        var login = new LoginUserProvider();
        var signIn = await Run(login, () => login.RunAsync(args[1], args[2]));
        // A null Response also counts as refused, and the message then falls back to the status
        // code text.
        if (signIn.Response?.ResponseCode != LoginUserResponseData.ResponseCodes.Success)
        {
            Console.WriteLine("Sign-in refused: " + (signIn.Response?.ResponseCode.ToString() ?? signIn.GetStatusCodeMessage()));
            return 1;
        }
        Console.WriteLine("Signed in as " + signIn.Response.HBUser.FirstName + " of " + signIn.Response.UserAccountName);
        var treeProvider = new AccountTreeProvider();
        var tree = await Run(treeProvider, () => treeProvider.RunAsync(account));
        if (tree.Response != null)
            Print(tree.Response, "");
        var stateProvider = new SPointStateProvider();
        var state = await Run(stateProvider, () => stateProvider.RunAsync(7));
        // A null response leaves both fields blank.
        Console.WriteLine($"Point 7: last reading {state.Response?.LastTempDate:u}, {state.Response?.TempState}");
        var logout = new LogoutProvider();
        await Run(logout, () => logout.RunAsync());
        Console.WriteLine("Signed out");
        return 0;
    }
}
