using System.Reflection;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Privetec.ZenneRel.V1;

namespace Privetec.ZenneRel.Tests.Contracts;

/// <summary>The gRPC contracts that Grpc.Tools generates from the V1 library's proto/ files, joined to the types its *.cs files define.</summary>
public sealed class ContractTests
{
    [Fact]
    public void Every_generated_message_descriptor_builds()
    {
        // The messages src/ defines keep the descriptors their own holders embed; every other one is generated.
        var firstCommit = FirstCommitTypesReflection.Descriptor.MessageTypes.Select(m => m.ClrType).ToHashSet();
        var generated = typeof(ActorContext).Assembly.GetTypes()
            .Where(t => typeof(IMessage).IsAssignableFrom(t) && !firstCommit.Contains(t)).ToList();

        Assert.NotEmpty(generated);
        foreach (var type in generated)
        {
            var descriptor = (MessageDescriptor)type.GetProperty("Descriptor", BindingFlags.Public | BindingFlags.Static)!.GetValue(null)!;
            Assert.Equal(type, descriptor.ClrType);
        }
    }

    [Fact]
    public void Generated_message_with_first_commit_enum_and_message_round_trips()
    {
        var response = new GetChannelResponse
        {
            Status = ZenneRelStatus.PermissionDenied,
            Channel = new ChannelConfig
            {
                ChannelId = "c-1", ChannelName = "ops", ChannelType = "webhook", ConfigJson = "{\"url\":\"x\"}", IsActive = true
            }
        };

        var parsed = GetChannelResponse.Parser.ParseFrom(response.ToByteArray());

        Assert.Equal(response, parsed);
        Assert.Equal(ZenneRelStatus.PermissionDenied, parsed.Status);
        Assert.True(parsed.Channel.IsActive);
    }
}
