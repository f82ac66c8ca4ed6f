// Builds the configured host from the command-line arguments and runs it until shutdown.
Fenvanex.Example.Server.ExampleServer.Build(args).Run();
