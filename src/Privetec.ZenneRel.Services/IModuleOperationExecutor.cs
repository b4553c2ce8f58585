/*
 * Handles an ExecuteModuleOperation call using the generated gRPC request, response and server
 * call context types.
 */
using Grpc.Core;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Services;

public interface IModuleOperationExecutor
{
    Task<ExecuteModuleOperationResponse> ExecuteModuleOperation(
        ExecuteModuleOperationRequest request,
        ServerCallContext context);
}
