// Plain stand-in for the payment server (can't be had here): takes the withdraw form on
// 127.0.0.1, prints its fields and answers code 200 for a positive amount with a player id,
// else code 400. The port is a setting: PAYMENT_PORT, 5080 when unset, as the withdraw address
// in playfab-player.json has it.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

string port = Environment.GetEnvironmentVariable("PAYMENT_PORT") ?? "5080";
HttpListener listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"payment stand-in on 127.0.0.1:{port}");
while (true)
{
    HttpListenerContext context = listener.GetContext();
    var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
    Console.WriteLine($"payment stand-in: {context.Request.HttpMethod} {context.Request.Url.AbsolutePath}");
    foreach (string key in form)
        Console.WriteLine($"  {key} = {form[key]}");
    bool valid = double.TryParse(form["amount"], NumberStyles.Float, CultureInfo.InvariantCulture, out double amount) && amount > 0 && !string.IsNullOrEmpty(form["uniqueId"]);
    byte[] answer = Encoding.UTF8.GetBytes(valid ? "{\"code\":200,\"message\":\"withdraw request received\"}" : "{\"code\":400,\"message\":\"amount and uniqueId required\"}");
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(answer);
    context.Response.Close();
}
