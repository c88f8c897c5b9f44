/*
 * Runs one named method of the time-tracking logic from the command line and prints what it
 * returns as JSON. Main splits the arguments into options and positional words, opens the JSON
 * store, builds a LogicContext and loads its parameters. It then signs the user in or loads
 * default details. TryGetTarget resolves the object or type that owns the method, and TryBind fits
 * the JSON arguments to each overload until one binds. The store is saved after a successful call
 * and after a call that throws. Exit codes are 0 for success, 1 for a refused sign-in or a failed
 * call, and 2 for a usage or lookup error.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using track.application.Interfaces;
using track.application.Logic;
using track.application.Reporting;
using track.application.Services;
using track.infrastructure;
using track.stubs;

namespace track.console
{
    /// <summary>
    /// The start of time.track: opens the data file, builds LogicContext, loads the parameters,
    /// signs the user in and runs one job by name: <c>--data FILE [--user NAME --password PW] Target.Method [json args…]</c>.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Reference loops are dropped, and an error raised while serializing a member is marked
        /// handled, so one failing property does not abort the whole printout.
        /// </summary>
        private static readonly JsonSerializerSettings _output = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (_, e) => e.ErrorContext.Handled = true
        };

        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            var rest = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                // A flag is taken only when a value follows it, so a trailing "--user" falls into
                // rest. A repeated flag overwrites the earlier one.
                if (args[i] is "--data" or "--user" or "--password" && i + 1 < args.Length)
                    options[args[i]] = args[++i];
                else
                    rest.Add(args[i]);
            }

            // The first positional word is split at its last dot, so it must contain one.
            if (!options.TryGetValue("--data", out var dataFile) || rest.Count == 0 || !rest[0].Contains('.'))
            {
                Console.Error.WriteLine("usage: track.console --data FILE [--user NAME --password PW] Target.Method [json args...]");
                return 2;
            }

            var store = new JsonDatabase(dataFile);
            // The third argument is the absolute directory that holds the data file.
            var logic = new LogicContext(store, dataFile, Path.GetDirectoryName(Path.GetFullPath(dataFile)));
            logic.LoadParameters(logic.RootPath);

            if (options.TryGetValue("--user", out var user))
            {
                // A missing --password is sent as an empty string.
                var result = new AuthenticationService(logic.UserService, logic.EmployeeRepository)
                    .Authenticate(user, options.GetValueOrDefault("--password") ?? "", Globals.GetApplicationName(false, ""));
                if (!result.Success)
                {
                    Console.Error.WriteLine($"sign-in refused: {result.ErrorCode} {result.ErrorMessage}");
                    return 1;
                }
                logic.LoadEmployeeDetails(Globals.GetApplicationName(false, ""), result.User);
            }
            else
            {
                // Without --user, LoadDetails is used instead of loading an employee's details.
                logic.LoadDetails();
            }

            int dot = rest[0].LastIndexOf('.');
            // For example, "Reports.Daily.Run" gives the target "Reports.Daily" and the method
            // "Run".
            string targetName = rest[0][..dot], methodName = rest[0][(dot + 1)..];
            // Each word is parsed as JSON, so 42 becomes a number; a word that is not valid JSON,
            // such as abc, is kept as a string.
            var argTokens = rest.Skip(1).Select(ParseArg).ToList();
            // TryGetTarget may remove leading tokens from argTokens when a static factory consumes
            // them.
            if (!TryGetTarget(logic, targetName, methodName, argTokens, out Type type, out object target))
            {
                Console.Error.WriteLine($"unknown target: {targetName}");
                return 2;
            }

            // Overloads are tried in reflection order and the first one that binds is invoked.
            // Open generic methods are skipped because they cannot be invoked without type
            // arguments.
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(m => m.Name == methodName && !m.IsGenericMethodDefinition))
            {
                if (!TryBind(method, argTokens, logic, out object[] values))
                    continue;

                object returned;
                try
                {
                    returned = method.Invoke(method.IsStatic ? null : target, values);
                }
                catch (TargetInvocationException e)
                {
                    // Invoke wraps the method's own exception, so its inner message is reported.
                    // Save still runs before exiting.
                    Console.Error.WriteLine($"{methodName} failed: {e.InnerException?.Message}");
                    store.Save();
                    return 1;
                }

                var output = new JObject();
                if (method.ReturnType != typeof(void))
                    output["result"] = ToToken(returned);
                // Invoke writes out and ref results back into values, so they are read from the
                // array after the call.
                foreach (var p in method.GetParameters().Where(p => p.ParameterType.IsByRef))
                    output[p.Name] = ToToken(values[p.Position]);
                Console.WriteLine(output.ToString(Formatting.Indented));
                store.Save();
                return 0;
            }

            // This distinguishes a method that exists but has no fitting overload from a name that
            // no public method has.
            Console.Error.WriteLine(type.GetMethods().Any(m => m.Name == methodName) ? $"arguments do not fit {targetName}.{methodName}" : $"unknown method: {targetName}.{methodName}");
            return 2;
        }

        // A target is an object of the context (Core, Parameters, UserService…), a report of ReportsManager,
        // a class built with what the context holds (else by its static factory from the first JSON arguments,
        // e.g. AiLoginService.FromConfig(url)), or a static class of the library; a static method is called with no object built.
        private static bool TryGetTarget(LogicContext logic, string name, string method, List<JToken> args, out Type type, out object target)
        {
            target = null;
            // "Reports." is 8 characters long; the rest of the name is read as a property of a new
            // ReportsManager.
            if (name.StartsWith("Reports."))
                target = typeof(ReportsManager).GetProperty(name[8..])?.GetValue(new ReportsManager(logic));
            else
                target = typeof(LogicContext).GetProperty(name)?.GetValue(logic);
            // The fallback looks only at public classes in Core's assembly, matched by simple
            // name; the first match wins.
            type = target?.GetType() ?? typeof(Core).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && t.IsClass && t.IsPublic);
            // No instance is built for a found object, a static class, or a method name that
            // exists as public static.
            if (type == null || target != null || (type.IsAbstract && type.IsSealed) || type.GetMethods(BindingFlags.Public | BindingFlags.Static).Any(m => m.Name == method))
                return type != null;

            // A string parameter (a URL, a path) is never one of the context's strings
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                // Each parameter takes the context itself or the value of the first context
                // property whose type fits. A string parameter, or a property holding null, leaves
                // a null and rules the constructor out.
                var values = ctor.GetParameters().Select(p => p.ParameterType.IsInstanceOfType(logic) ? logic
                    : typeof(LogicContext).GetProperties().FirstOrDefault(lp => p.ParameterType != typeof(string) && p.ParameterType.IsAssignableFrom(lp.PropertyType))?.GetValue(logic)).ToArray();
                if (values.All(v => v != null))
                {
                    target = ctor.Invoke(values);
                    return true;
                }
            }

            // The type is copied into a local because a lambda cannot capture an out parameter.
            var built = type;
            // The factory must return exactly this type and need no more parameters than there are
            // arguments.
            var factory = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.ReturnType == built && m.GetParameters().Length <= args.Count);
            if (factory == null)
                return false;
            var given = factory.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray();
            // The arguments the factory used are removed, so the rest bind to the method.
            args.RemoveRange(0, given.Length);
            target = factory.Invoke(null, given);
            return target != null;
        }

        // Arguments are JSON values, one per parameter in order; an ILogicContext parameter is filled in, out parameters are left out.
        private static bool TryBind(MethodInfo method, List<JToken> args, ILogicContext logic, out object[] values)
        {
            var parameters = method.GetParameters();
            values = new object[parameters.Length];
            int next = 0;
            foreach (var p in parameters)
            {
                // By-ref parameter types are unwrapped so the token converts to the element type.
                var type = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
                // An ILogicContext parameter and an out parameter consume no token.
                if (type == typeof(ILogicContext))
                    values[p.Position] = logic;
                else if (p.IsOut)
                    values[p.Position] = null;
                else if (next < args.Count)
                {
                    // A conversion failure rejects this overload rather than aborting the run.
                    try { values[p.Position] = args[next++].ToObject(type); }
                    catch (Exception) { return false; }
                }
                else if (p.HasDefaultValue)
                    values[p.Position] = p.DefaultValue;
                else
                    return false;
            }
            // Leftover tokens reject the overload. For f(int a, int b = 5), [1] binds as (1, 5),
            // while [1, 2, 3] fails.
            return next == args.Count;
        }

        private static JToken ParseArg(string text)
        {
            try { return JToken.Parse(text); }
            catch (JsonException) { return new JValue(text); }
        }

        /// <summary>
        /// The value is serialized with _output first, so loops and member errors are handled, then
        /// re-parsed into a token; null becomes JSON null.
        /// </summary>
        private static JToken ToToken(object value) =>
            value == null ? JValue.CreateNull() : JToken.Parse(JsonConvert.SerializeObject(value, _output));
    }
}
