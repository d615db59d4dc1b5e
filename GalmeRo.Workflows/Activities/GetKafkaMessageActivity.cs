/*
 * Reads a single message from a Kafka topic and returns its value as one text result, ignoring the
 * key. HandleAsync builds a consumer config from the parameters and subscribes to the topic. It
 * then blocks in Consume until a message arrives or the token is cancelled, and closes the
 * consumer in either case.
 */
using Confluent.Kafka;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Exceptions;

namespace GalmeRo.Workflows.Activities;

  public sealed class GetKafkaMessageActivity : ActivityImplementation, IActivityImplementation
  {
      ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Regular;

      public override ActivityInterface ActivityInterface => new()
      {
          Parameters =
          [
              new ActivityParameter.PlainTextParameter("BootstrapServers", true) { DisplayOnBlock = true },
              new ActivityParameter.PlainTextParameter("GroupId", false) { DisplayOnBlock = true },
              new ActivityParameter.PlainTextParameter("Topic", true) { DisplayOnBlock = true },
          ],
          Results =
          [
              new ActivityResult("Value",ActivityDataTypes.Text),
          ]
      };

      public override BlockInterface BlockInterface => ActivityImplementation.DefaultBlockInterface with
      {
          HasErrorPath = false,
          PortComposition = Contracts.Models.Enums.PortCompositions.Regular
      };

      public override async Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters,
          Dictionary<Guid, List<ActivityResult>> results,
          CancellationToken cancellationToken
          )
      {
          GetKafkaMessageParameters p = new(parameters);

          var consumerConfig = BuildConsumerConfig(p);
          // The using declaration disposes the consumer when the method exits, after Close in the
          // finally block has already run.
          using var consumer = new ConsumerBuilder<Ignore, string>(consumerConfig).Build();

          ConsumeResult<Ignore, string>? receivedMessage = null;
          try
          {
              consumer.Subscribe(p.Topic);
              // This call blocks the calling thread; on cancellation Confluent.Kafka throws
              // OperationCanceledException, which propagates out of HandleAsync after the consumer
              // is closed.
              receivedMessage = consumer.Consume(cancellationToken);
          }
          finally
          {
              // Close runs even when Consume throws, so the consumer leaves its group cleanly
              // instead of holding partitions until a session timeout.
              consumer.Close();
          }

          // The method awaits nothing asynchronous, so the list is wrapped with Task.FromResult;
          // it is empty only if Consume returned null.
          return await Task.FromResult<List<ActivityResult>>(receivedMessage == null ? [] : [new ActivityResult("Value", ActivityDataTypes.Text, receivedMessage.Message.Value)]);
      }

      private static ConsumerConfig BuildConsumerConfig(GetKafkaMessageParameters parameters)
      {
          return new()
          {
              BootstrapServers = parameters.BootstrapServers,
              GroupId = parameters.GroupId,
              AutoOffsetReset = AutoOffsetReset.Earliest,
          };
      }

      private class GetKafkaMessageParameters
      {
          private readonly List<ActivityParameter> _parameters;

          public GetKafkaMessageParameters(List<ActivityParameter> parameters)
          {
              _parameters = parameters;
          }

          public string BootstrapServers => _parameters.GetRequiredParameter<ActivityParameter.PlainTextParameter>("BootstrapServers").Value ?? throw new ActivityExecutionException("BootstrapServers is null or empty");

          /// <summary>
          /// An absent GroupId becomes an empty string, which is still passed to the consumer
          /// config.
          /// </summary>
          public string GroupId => _parameters.GetParameter<ActivityParameter.PlainTextParameter>("GroupId")?.Value ?? string.Empty;

          /// <summary>
          /// A null value raises ActivityExecutionException before the consumer subscribes.
          /// </summary>
          public string Topic => _parameters.GetRequiredParameter<ActivityParameter.PlainTextParameter>("Topic").Value ?? throw new ActivityExecutionException("Topic is null or empty");
      }
  }
