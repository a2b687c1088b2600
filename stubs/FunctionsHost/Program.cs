// Stands in for the Azure Functions host: serves each [FunctionName] method's HttpTrigger route under /api.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.WebApiCompatShim;
using Microsoft.Azure.WebJobs;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        // As the real host does, a variable already set in the environment is kept.
        if (File.Exists("local.settings.json"))
            foreach (var value in (JObject)JObject.Parse(File.ReadAllText("local.settings.json"))["Values"])
                if (Environment.GetEnvironmentVariable(value.Key) == null)
                    Environment.SetEnvironmentVariable(value.Key, (string)value.Value);

        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSingleton<IContentNegotiator, DefaultContentNegotiator>();
        builder.Services.Configure<WebApiCompatShimOptions>(options => options.Formatters.Add(new JsonMediaTypeFormatter()));
        var app = builder.Build();
        // One function a name, as the real host keeps them: a name given twice stops the start.
        var functions = typeof(FunctionApp.PostUser).Assembly.GetTypes().SelectMany(type => type.GetMethods())
            .Where(method => method.GetCustomAttribute<FunctionNameAttribute>() != null)
            .ToDictionary(method => method.GetCustomAttribute<FunctionNameAttribute>().Name);
        foreach (var function in functions.Values)
        {
            var trigger = function.GetParameters().Select(p => p.GetCustomAttribute<HttpTriggerAttribute>()).First(a => a != null);
            // A null Route gives the bare api/ path here, whereas the real host then routes by the
            // function name.
            app.MapMethods("api/" + trigger.Route, trigger.Methods, context => Invoke(function, context));
        }
        return app;
    }

    private static async Task Invoke(MethodInfo function, HttpContext context)
    {
        var req = new HttpRequestMessageFeature(context).HttpRequestMessage;
        // Parameters other than the request and route values get null here, where the real host
        // would bind loggers and the like.
        var args = function.GetParameters().Select(p => p.ParameterType == typeof(HttpRequestMessage) ? req
            : context.Request.RouteValues.TryGetValue(p.Name, out var value) ? TypeDescriptor.GetConverter(p.ParameterType).ConvertFromInvariantString((string)value) : null);
        var result = function.Invoke(null, args.ToArray());
        var response = result as HttpResponseMessage ?? await (Task<HttpResponseMessage>)result;
        context.Response.StatusCode = (int)response.StatusCode;
        if (response.Content == null)
            return;
        context.Response.ContentType = response.Content.Headers.ContentType?.ToString();
        await context.Response.Body.WriteAsync(await response.Content.ReadAsByteArrayAsync());
    }
}
