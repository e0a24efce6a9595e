// Stand-in for System.IO.Pipes.NamedPipeServerStreamConstructors, whose package the registry does not
// serve: hands on to the framework's NamedPipeServerStreamAcl.Create with the same arguments.

namespace System.IO.Pipes
{
    public static class NamedPipeServerStreamConstructors
    {
        public static NamedPipeServerStream New(string pipeName, PipeDirection direction, int maxNumberOfServerInstances,
            PipeTransmissionMode transmissionMode, PipeOptions options, int inBufferSize, int outBufferSize,
            PipeSecurity pipeSecurity, HandleInheritability inheritability = HandleInheritability.None,
            PipeAccessRights additionalAccessRights = 0)
        {
            return NamedPipeServerStreamAcl.Create(pipeName, direction, maxNumberOfServerInstances, transmissionMode,
                options, inBufferSize, outBufferSize, pipeSecurity, inheritability, additionalAccessRights);
        }
    }
}
