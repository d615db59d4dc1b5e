/*
 * Rewrites the parameter list of one workflow schema element from the 3.0 model
 * (ActivityParameter_v1) into the typed 3.1 model (ActivityParameter subclasses). Convert is the
 * single entry point: it picks a per-type mapper by the element's ActivityTypes_v1 value, then
 * stamps a fresh Guid on every produced parameter. Most mappers look up old entries by fixed name
 * and copy their values into new objects of the matching kind. Some mappers also carry over a
 * variable number of old entries, filtered by ValueSourceType or ValueType, and append them after
 * the fixed parameters. The class holds no state, so calls are independent of one another.
 */
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Migrator.Models;

namespace GalmeRo.Workflows.Migrator.Converters;

/// <summary>
/// Stateless converter: the only instance member is Convert, and every mapper is static and works
/// only on the list passed in.
/// </summary>
internal sealed class ActivityParameter30to31Converter
{
    /// <summary>
    /// Конвертация параметров элемента схемы из формата 3.0 в 3.1
    /// </summary>
    /// <param name="activityType">Тип элемента схемы</param>
    /// <param name="parameterList_V1">Список параметров</param>
    /// <returns>Список конвертированных параметров</returns>
    public List<ActivityParameter> Convert(ActivityTypes_v1 activityType, List<ActivityParameter_v1> parameterList_V1)
    {
        // Each case builds a brand new list from the old entries, so the input list is never
        // modified. Element types not listed here fall to the discard arm and get an empty list,
        // which drops all of their old parameters.
        List<ActivityParameter> list = activityType switch
        {
            ActivityTypes_v1.CheckWeekMonthDate => MapCheckWeekMonthDate(parameterList_V1),
            ActivityTypes_v1.Condition => MapCondition(parameterList_V1),
            ActivityTypes_v1.Confirmation => MapConfirmation(parameterList_V1),
            ActivityTypes_v1.EmailMonitoring => MapEmailMonitoring(parameterList_V1),
            ActivityTypes_v1.GetKafkaMessage => MapGetKafkaMessage(parameterList_V1),
            ActivityTypes_v1.GetQueueElement => MapGetQueueElement(parameterList_V1),
            ActivityTypes_v1.GetRabbitMqMessage => MapGetRabbitMQMessageBlock(parameterList_V1),
            ActivityTypes_v1.GetTelegramMessages => MapGetTgMessagesBlock(parameterList_V1),
            ActivityTypes_v1.HttpRequest => MapHttpRequest(parameterList_V1),
            ActivityTypes_v1.ParallelExecution => MapParallelExecution(parameterList_V1),
            ActivityTypes_v1.ParseDictionary => MapParseDictionary(parameterList_V1),
            ActivityTypes_v1.PushQueueElement => MapPushQueueElement(parameterList_V1),
            ActivityTypes_v1.QueueDistributor => MapQueueDistributor(parameterList_V1),
            ActivityTypes_v1.QueueTrigger => MapQueueTrigger(parameterList_V1),
            ActivityTypes_v1.SendEmail => MapSendEmail(parameterList_V1),
            ActivityTypes_v1.SetCounter => MapSetCounter(parameterList_V1),
            ActivityTypes_v1.RunWork => MapRunWork(parameterList_V1),
            ActivityTypes_v1.Wait => MapWait(parameterList_V1),
            _ => [],
        };
        // Ids are given here rather than inside the mappers, so no mapper has to set them. Because
        // Guid.NewGuid is called per item, converting the same input twice gives different Ids. An
        // empty list makes this a no-op.
        list.ForEach(p => p.Id = Guid.NewGuid());
        // The returned list is the mapper's own fresh list with Ids already set, so the caller may
        // keep or change it freely.
        return list;
    }

    /// <summary>
    /// Yields exactly two parameters: the schedule selector and the UTC offset. Any other old
    /// entries are not carried over.
    /// </summary>
    private static List<ActivityParameter> MapCheckWeekMonthDate(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                "ScheduleTypeId",
                true,
                ParameterSourceTypes.ScheduleDefinition,
                false)
            {
                // The long id read from the old list is wrapped in LongData because the 3.1
                // selector holds its value as typed selector data, not a bare number.
                Value = new SelectorData.LongData(parameterList_V1.GetValue<long>("ScheduleTypeId"))
            },
            new ActivityParameter.PlainNumberParameter(
                "UtcTimeZone",
                false,
                -12,
                14)
            {
                Value = parameterList_V1.GetValue<int>("UtcTimeZone")
            },
        ];
    }

    /// <summary>
    /// Returns the three fixed parameters first, then every remaining old entry as a plain text
    /// parameter that keeps its own name and value.
    /// </summary>
    private static List<ActivityParameter> MapConfirmation(List<ActivityParameter_v1> parameterList_V1)
    {
        return new List<ActivityParameter>
        {
            new ActivityParameter.PlainTextParameter("RecipientEmail", true)
            {
                // Each GetValue lookup here takes the old entry's value as a string, as it stands,
                // with no parsing.
                Value = parameterList_V1.GetValue("RecipientEmail"),
            },
            new ActivityParameter.AdvancedTextParameter("EmailSubject", false)
            {
                Value = parameterList_V1.GetValue("EmailSubject"),
            },
            new ActivityParameter.AdvancedTextParameter("Question", false)
            {
                Value = parameterList_V1.GetValue("Question"),
            },
        }
            .Union(parameterList_V1
                .Where(x => x.Name != "RecipientEmail" && x.Name != "EmailSubject" && x.Name != "Question")
                .Select(x => new ActivityParameter.PlainTextParameter(x.Name, true)
                {
                    Value = x.Value,
                }))
            .ToList();
    }

    /// <summary>
    /// Builds four fixed parameters and then one email filter per old entry whose ValueType is
    /// Text. RequestPeriod does not come from the old data: it is always set to 30, the same as its
    /// default.
    /// </summary>
    private static List<ActivityParameter> MapEmailMonitoring(List<ActivityParameter_v1> parameterList_V1)
    {
        return new List<ActivityParameter>
        {
            new ActivityParameter.SelectorParameter<SelectorData.StringData>(
                "MailFolder",
                false,
                ParameterSourceTypes.PostServerFolders,
                true,
                true
            )
            {
                // A missing folder value is turned into an empty string, so StringData never gets
                // null. Other fields in this method have no such fallback: bool.Parse below throws
                // ArgumentNullException on null and FormatException on anything but "True" or
                // "False" (case-insensitive, surrounding spaces allowed).
                Value = new SelectorData.StringData(parameterList_V1.GetValue("MailFolder") ?? "")
            },
            new ActivityParameter.PlainNumberParameter("Period", false, 0, 1_440)
            {
                DefaultValue = 60,
                Value = parameterList_V1.GetValue<int>("Period")
            },
            new ActivityParameter.PlainNumberParameter("RequestPeriod", false, 5, 86_400)
            {
                DefaultValue = 30,
                Value = 30
            },
            new ActivityParameter.BooleanParameter("MarkAsRead", false)
            {
                Value = bool.Parse(parameterList_V1.GetValue("MarkAsRead"))
            },
        }
            .Union(parameterList_V1
                .Where(x => x.ValueType == ActivityDataTypes.Text)
                .Select(x => new ActivityParameter.EmailFilterParameter(x.Name, false, Enum.Parse<EmailFilterConditions>(x.Name))
                {
                    ComparisonValue = x.Value
                }))
            .ToList();
    }

    /// <summary>
    /// Copies only BootstrapServers, GroupId and Topic. Any other old entries for this element are
    /// dropped.
    /// </summary>
    private static List<ActivityParameter> MapGetKafkaMessage(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.PlainTextParameter("BootstrapServers", true)
            {
                Value = parameterList_V1.GetValue("BootstrapServers")
            },
            new ActivityParameter.PlainTextParameter("GroupId", false)
            {
                Value = parameterList_V1.GetValue("GroupId")
            },
            new ActivityParameter.PlainTextParameter("Topic", true)
            {
                Value = parameterList_V1.GetValue("Topic")
            }
        ];
    }

    /// <summary>
    /// Yields five parameters. Status and priority are read as the Common enum types and wrapped in
    /// their selector data records.
    /// </summary>
    private static List<ActivityParameter> MapGetQueueElement(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                "QueueId",
                true,
                ParameterSourceTypes.DataQueue, false
            )
            {
                // The queue id is read as a string and parsed with long.Parse, not through
                // GetValue<long> as the other QueueId reads in this class are. long.Parse throws
                // FormatException on non-numeric text such as "12a" and ArgumentNullException on
                // null.
                Value = new SelectorData.LongData(long.Parse(parameterList_V1.GetValue("QueueId")))
            },
            new ActivityParameter.SelectorParameter<SelectorData.QueueItemStatusData>(
                "QueueElementStatusAfterReceiving",
                true,
                ParameterSourceTypes.DataQueueItemStatus, false
            )
            {
                Value = new SelectorData.QueueItemStatusData(parameterList_V1.GetValue<Common.Models.Enums.QueueItemStatus>("QueueElementStatusAfterReceiving"))
            },
            new ActivityParameter.PlainTextParameter("Reference", false)
            {
                Value = parameterList_V1.GetValue("Reference")
            },
            new ActivityParameter.SelectorParameter<SelectorData.QueueItemPriorityData>(
                "Priority",
                false,
                ParameterSourceTypes.DataQueueItemPriority,
                true
            )
            {
                Value = new SelectorData.QueueItemPriorityData(parameterList_V1.GetValue<Common.Models.Enums.QueueItemPriority>("Priority"))
            },
            new ActivityParameter.PlainTextParameter("Comment", false)
            {
                Value = parameterList_V1.GetValue("Comment")
            }
        ];
    }

    /// <summary>
    /// Yields eight parameters in a fixed order. Password is the only one built as
    /// SecureTextParameter, and the two flags are read as bool through GetValue&lt;bool&gt;.
    /// </summary>
    private static List<ActivityParameter> MapGetRabbitMQMessageBlock(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.AdvancedTextParameter(
                "HostName",
                false
            )
            {
                // Of these eight parameters, only HostName and QueueName set DisplayOnBlock to
                // true.
                DisplayOnBlock = true,
                Value = parameterList_V1.GetValue("HostName")
            },
            new ActivityParameter.AdvancedTextParameter(
                "Port",
                false
            )
            {
                Value = parameterList_V1.GetValue("Port")
            },
            new ActivityParameter.AdvancedTextParameter(
                "UserName",
                false
            )
            {
                Value = parameterList_V1.GetValue("UserName")
            },
            new ActivityParameter.SecureTextParameter(
                "Password",
                false
            )
            {
                Value = parameterList_V1.GetValue("Password")
            },
            new ActivityParameter.AdvancedTextParameter(
                "VirtualHost",
                false
            )
            {
                Value = parameterList_V1.GetValue("VirtualHost")
            },
            new ActivityParameter.AdvancedTextParameter(
                "QueueName",
                false
            )
            {
                DisplayOnBlock = true,
                Value = parameterList_V1.GetValue("QueueName")
            },
            new ActivityParameter.BooleanParameter(
                "UseSsl",
                false
            )
            {
                Value = parameterList_V1.GetValue<bool>("UseSsl")
            },
            new ActivityParameter.BooleanParameter(
                "DisableCertificateCheck",
                false
            )
            {
                Value = parameterList_V1.GetValue<bool>("DisableCertificateCheck")
            }
        ];
    }

    /// <summary>
    /// The element has a single parameter: the bot key, copied as secure text.
    /// </summary>
    private static List<ActivityParameter> MapGetTgMessagesBlock(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.SecureTextParameter("TgBotKey", true)
            {
                Value = parameterList_V1.GetValue("TgBotKey")
            }
        ];
    }

    /// <summary>
    /// Produces five fixed request parameters, followed by one MultisourceParameter for each old
    /// entry whose source is either a literal value or another activity's result.
    /// </summary>
    private static List<ActivityParameter> MapHttpRequest(List<ActivityParameter_v1> parameterList_V1)
    {
        // The query is lazy and only runs at ToList in the return statement. Value-sourced entries
        // come first, then ActivityResult-sourced ones. Entries with any other source type are
        // skipped. For result-sourced entries, the nested ActivityId and ResultName are copied
        // into a new ActivityResultParameter.
        IEnumerable<ActivityParameter.MultisourceParameter> requestHeaders = parameterList_V1
            .Where(x => x.ValueSourceType == ParameterSourceTypes.Value)
            .Select(x => new ActivityParameter.MultisourceParameter(x.Name, false, ParameterSourceTypes.Value, false)
            {
                Value = x.Value
            })
            .Union(
                parameterList_V1
                    .Where(x => x.ValueSourceType == ParameterSourceTypes.ActivityResult)
                    .Select(x => new ActivityParameter.MultisourceParameter(x.Name, false, ParameterSourceTypes.ActivityResult, false)
                    {
                        ActivityResult = new Contracts.Models.Parameters.ActivityResultParameter
                        {
                            ActivityId = x.GetActivityResultParameter().ActivityId,
                            ResultName = x.GetActivityResultParameter().ResultName,
                        }
                    })
            );

        // In the final list the five fixed parameters come before the header entries. Union also
        // drops any header that is equal, under the type's equality, to an element already
        // produced.
        return new List<ActivityParameter>
        {
            new ActivityParameter.PlainTextParameter("RequestUri", true)
            {
                // In this method only RequestUri is read with GetRequiredValue. Every other field
                // uses GetValue.
                Value = parameterList_V1.GetRequiredValue<string>("RequestUri")
            },
            new ActivityParameter.MultilineTextParameter("RequestBody", false)
            {
                Value = parameterList_V1.GetValue<string>("RequestBody")
            },
            new ActivityParameter.PlainNumberParameter("RequestTimeout", false)
            {
                Value = parameterList_V1.GetValue<int>("RequestTimeout")
            },
            new ActivityParameter.SelectorParameter<SelectorData.HttpRequestMethodData>(
                "Method",
                true,
                ParameterSourceTypes.HttpRequestMethod, false)
            {
                Value = new SelectorData.HttpRequestMethodData(parameterList_V1.GetValue<HttpRequestMethod>("Method"))
            },
            new ActivityParameter.SelectorParameter<SelectorData.HttpRequestContentTypeData>(
                "ContentType",
                true,
                ParameterSourceTypes.HttpRequestContentType, false)
            {
                Value = new SelectorData.HttpRequestContentTypeData(parameterList_V1.GetValue<HttpRequestContentType>("ContentType"))
            },
        }
            .Union(requestHeaders)
            .ToList();
    }

    /// <summary>
    /// Turns each old RunWorkActivityId entry into a child reference to another activity. Old
    /// entries with any other name are ignored.
    /// </summary>
    private static List<ActivityParameter> MapParallelExecution(List<ActivityParameter_v1> parameterList_V1)
    {
        // Names are compared ignoring case under the current culture, so "runworkactivityid" also
        // matches. new Guid(string) throws FormatException on a malformed value and
        // ArgumentNullException on null. Order of the matching entries is kept.
        List<ActivityParameter.ChildRunWorkActivityParameter> children = parameterList_V1
            .Where(x => x.Name.Equals("RunWorkActivityId", StringComparison.CurrentCultureIgnoreCase))
            .Select(x => new ActivityParameter.ChildRunWorkActivityParameter(
                "RunWorkActivityId",
                false,
                true)
            {
                TargetActivityId = new Guid(x.Value)
            })
            .ToList();

        // The spread copies the items into a List<ActivityParameter>. List<T> is invariant, so the
        // List<ChildRunWorkActivityParameter> could not be returned as it is.
        return [.. children];
    }

    /// <summary>
    /// Builds one TargetActivity selector from the first result-sourced entry, then adds one text
    /// parameter for each Value-sourced entry, in input order.
    /// </summary>
    private static List<ActivityParameter> MapParseDictionary(List<ActivityParameter_v1> parameterList_V1)
    {
        List<ActivityParameter> output = [];

        // List.Find returns the first entry with an ActivityResult source, or null when there is
        // none.
        var source = parameterList_V1.Find(x => x.ValueSourceType == ParameterSourceTypes.ActivityResult);
        output.Add(new ActivityParameter.SelectorParameter<SelectorData.ActivityResultParameterData>(
            "TargetActivity",
            true,
            ParameterSourceTypes.ActivityResult, false)
        {
            Value = new SelectorData.ActivityResultParameterData(new Contracts.Models.Parameters.ActivityResultParameter
            {
                ActivityId = source.GetActivityResultParameter().ActivityId,
                ResultName = source.GetActivityResultParameter().ResultName,
            })
        });

        // Only literal-valued entries are added after TargetActivity. Entries with other source
        // types are not carried over.
        foreach (var param in parameterList_V1.Where(x => x.ValueSourceType == ParameterSourceTypes.Value))
        {
            output.Add(new ActivityParameter.PlainTextParameter(param.Value, false)
            {
                Value = param.Value
            });
        }

        return output;
    }

    /// <summary>
    /// Yields nine fixed parameters. The two dates are read through GetDateTime, and the rest
    /// through GetValue or GetValue&lt;T&gt;.
    /// </summary>
    private static List<ActivityParameter> MapPushQueueElement(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                "QueueId",
                true,
                ParameterSourceTypes.DataQueue, false
            )
            {
                // Unlike MapGetQueueElement, the queue id here is read directly as long through
                // GetValue<long>.
                Value = new SelectorData.LongData(parameterList_V1.GetValue<long>("QueueId"))
            },
            new ActivityParameter.AdvancedTextParameter("Value", true)
            {
                Value = parameterList_V1.GetValue("Value")
            },
            new ActivityParameter.SelectorParameter<SelectorData.QueueItemPriorityData>(
                "Priority",
                false,
                ParameterSourceTypes.DataQueueItemPriority,
                true
            )
            {
                Value = new SelectorData.QueueItemPriorityData(parameterList_V1.GetValue<Common.Models.Enums.QueueItemPriority>("Priority"))
            },
            new ActivityParameter.DateTimeParameter("PostponeDate", false)
            {
                Value = parameterList_V1.GetDateTime("PostponeDate")
            },
            new ActivityParameter.DateTimeParameter("DeadlineDate", false)
            {
                Value = parameterList_V1.GetDateTime("DeadlineDate")
            },
            new ActivityParameter.PlainTextParameter("Comment", false)
            {
                Value = parameterList_V1.GetValue("Comment")
            },
            new ActivityParameter.PlainTextParameter("Reference", false)
            {
                Value = parameterList_V1.GetValue("Reference")
            },
            new ActivityParameter.BooleanParameter("IsReferenceUnique", false)
            {
                Value = parameterList_V1.GetValue<bool>("IsReferenceUnique")
            },
            new ActivityParameter.PlainNumberParameter("SlaTotal", false)
            {
                Value = parameterList_V1.GetValue<int>("SlaTotal")
            }
        ];
    }

    /// <summary>
    /// Yields three parameters: the result reference that is distributed, the target work, and the
    /// queue. The work and the queue are both marked to show on the block.
    /// </summary>
    private static List<ActivityParameter> MapQueueDistributor(List<ActivityParameter_v1> parameterList_V1)
    {
        // The entry must have an ActivityResult source and a name equal to "ParamName".
        // string.Equals(string) compares ordinally and is case-sensitive, so "paramname" does not
        // match. Find returns null when no entry qualifies.
        Contracts.Models.Parameters.ActivityResultParameter source = parameterList_V1.Find(
            x => x.ValueSourceType == ParameterSourceTypes.ActivityResult && x.Name.Equals("ParamName")).GetActivityResultParameter();

        return
        [
            new ActivityParameter.ActivityResultPropParameter("ParamName", true)
            {
                // A new ActivityResultParameter is built from the two copied fields, so the result
                // does not share the object returned by GetActivityResultParameter.
                Value = new Contracts.Models.Parameters.ActivityResultParameter
                {
                    ActivityId = source.ActivityId,
                    ResultName = source.ResultName,
                }
            },
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                "WorkId",
                true,
                ParameterSourceTypes.WorkDefinition, false)
            {
                DisplayOnBlock = true,
                Value = new SelectorData.LongData(parameterList_V1.GetValue<long>("WorkId"))
            },
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                "QueueId",
                true,
                ParameterSourceTypes.DataQueue, false)
            {
                DisplayOnBlock = true,
                Value = new SelectorData.LongData(parameterList_V1.GetValue<long>("QueueId"))
            }
        ];
    }

    /// <summary>
    /// Yields seven parameters. QueueLength and QueueUpdateDelay both pass 0 as their third
    /// constructor argument and are shown on the block.
    /// </summary>
    private static List<ActivityParameter> MapQueueTrigger(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                "QueueId",
                true,
                ParameterSourceTypes.DataQueue, false
            )
            {
                // Here QueueId goes through GetRequiredValue<long>, while every other field in
                // this method uses GetValue.
                Value = new SelectorData.LongData(parameterList_V1.GetRequiredValue<long>("QueueId"))
            },
            new ActivityParameter.PlainTextParameter("Reference", false)
            {
                Value = parameterList_V1.GetValue<string>("Reference"),
            },
            new ActivityParameter.SelectorParameter<SelectorData.QueueItemPriorityData>(
                "Priority",
                false,
                ParameterSourceTypes.DataQueueItemPriority,
                true
            )
            {
                Value = new SelectorData.QueueItemPriorityData(parameterList_V1.GetValue<Common.Models.Enums.QueueItemPriority>("Priority")),
            },
            new ActivityParameter.PlainTextParameter("Comment", false)
            {
                Value = parameterList_V1.GetValue<string>("Comment")
            },
            new ActivityParameter.PlainNumberParameter(
                "QueueLength",
                false,
                0
            )
            {
                DisplayOnBlock = true,
                Value = parameterList_V1.GetValue<int>("QueueLength")
            },
            new ActivityParameter.PlainNumberParameter(
                "QueueUpdateDelay",
                false,
                0
            )
            {
                DisplayOnBlock = true,
                Value = parameterList_V1.GetValue<int>("QueueUpdateDelay")
            },
            new ActivityParameter.BooleanParameter("AddFalseBranch", false)
            {
                Value = parameterList_V1.GetValue<bool>("AddFalseBranch")
            }
        ];
    }

    /// <summary>
    /// Yields the recipient, the subject and the body. Only Email is shown on the block, and Body
    /// becomes a rich text parameter.
    /// </summary>
    private static List<ActivityParameter> MapSendEmail(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.AdvancedTextParameter(
                "Email",
                true)
            {
                DisplayOnBlock = true,
                Value = parameterList_V1.GetValue<string>("Email")
            },
            new ActivityParameter.AdvancedTextParameter(
                "Subject",
                true
            )
            {
                Value = parameterList_V1.GetValue<string>("Subject")
            },
            new ActivityParameter.RichTextParameter(
                "Body",
                false
            )
            {
                Value = parameterList_V1.GetValue<string>("Body")
            }
        ];
    }

    /// <summary>
    /// Yields a selector pointing at a counter activity by Guid, plus the integer value to set.
    /// </summary>
    private static List<ActivityParameter> MapSetCounter(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.SelectorParameter<SelectorData.GuidData>(
                "CounterActivityId",
                true,
                ParameterSourceTypes.CounterActivity, false
            )
            {
                // The id is read as a string and parsed. Guid.Parse throws ArgumentNullException
                // on null and FormatException on text that is not a Guid.
                Value = new SelectorData.GuidData(Guid.Parse(parameterList_V1.GetValue<string>("CounterActivityId")))
            },
            new ActivityParameter.PlainNumberParameter("CounterValue", true, 0)
            {
                Value = parameterList_V1.GetValue<int>("CounterValue")
            },
        ];
    }

    /// <summary>
    /// Returns the WorkId selector first, then the input variables, then the output variables,
    /// combined with Union.
    /// </summary>
    private static List<ActivityParameter> MapRunWork(List<ActivityParameter_v1> parameterList_V1)
    {
        // Works the same way as the header query in MapHttpRequest: Value-sourced entries first,
        // then ActivityResult-sourced ones with their result reference copied. Other source types
        // are dropped.
        IEnumerable<ActivityParameter.MultisourceParameter> inputVariables = parameterList_V1
            .Where(x => x.ValueSourceType == ParameterSourceTypes.Value)
            .Select(x => new ActivityParameter.MultisourceParameter(x.Name, false, ParameterSourceTypes.Value, false)
            {
                Value = x.Value
            })
            .Union(
                parameterList_V1
                    .Where(x => x.ValueSourceType == ParameterSourceTypes.ActivityResult)
                    .Select(x => new ActivityParameter.MultisourceParameter(x.Name, false, ParameterSourceTypes.ActivityResult, false)
                    {
                        ActivityResult = new Contracts.Models.Parameters.ActivityResultParameter
                        {
                            ActivityId = x.GetActivityResultParameter().ActivityId,
                            ResultName = x.GetActivityResultParameter().ResultName,
                        }
                    })
            );

        // Built with the same Value-source filter and projection as the first half of
        // inputVariables, but as separate objects.
        IEnumerable<ActivityParameter.MultisourceParameter> outputVariables = parameterList_V1
            .Where(x => x.ValueSourceType == ParameterSourceTypes.Value)
            .Select(x => new ActivityParameter.MultisourceParameter(x.Name, false, ParameterSourceTypes.Value, false)
            {
                Value = x.Value
            });

        // Union, unlike Concat, leaves out elements that are equal under ActivityParameter's
        // equality to ones already yielded. So the final count depends on that equality, not only
        // on the input count.
        return new List<ActivityParameter>
        {
            new ActivityParameter.SelectorParameter<SelectorData.LongData>(
                "WorkId",
                true,
                ParameterSourceTypes.WorkDefinition, false)
            {
                Value = new SelectorData.LongData(parameterList_V1.GetValue<long>("WorkId"))
            },
        }
            .Union(inputVariables)
            .Union(outputVariables)
            .ToList();
    }

    /// <summary>
    /// The element has one parameter, the waiting time, read as int. The 1 passed after the flag is
    /// a constructor argument of PlainNumberParameter.
    /// </summary>
    private static List<ActivityParameter> MapWait(List<ActivityParameter_v1> parameterList_V1)
    {
        return
        [
            new ActivityParameter.PlainNumberParameter("WaitingTime", true, 1)
            {
                Value = parameterList_V1.GetValue<int>("WaitingTime")
            },
        ];
    }

    /// <summary>
    /// Every old entry, whatever its name or source, becomes one condition parameter that keeps its
    /// name. The result reference, operator and comparison value are taken from the entry's
    /// comparison data.
    /// </summary>
    private static List<ActivityParameter> MapCondition(List<ActivityParameter_v1> parameterList_V1)
    {
        // GetComparisonParameter is called three times per entry, once for each field it supplies.
        // With three old entries the result holds three conditions, in input order.
        var conditions = parameterList_V1
            .Select(x => new ActivityParameter.ConditionParameter(
                x.Name,
                false,
                x.GetComparisonParameter().ActivityResult,
                x.GetComparisonParameter().ComparisonOperator)
            {
                ComparisonValue = x.GetComparisonParameter().ComparisonValue
            })
            .ToList();

        // The spread widens the element type to ActivityParameter, because
        // List<ConditionParameter> cannot be returned as List<ActivityParameter>.
        return [.. conditions];
    }

    /// <summary>
    /// Maps a content type from the Contracts enum onto the same-named member of the Common enum.
    /// Any member other than the three listed throws ArgumentOutOfRangeException.
    /// </summary>
    private static Common.Enums.HttpRequestContentType MapHttpRequestEnum(Contracts.Models.Enums.HttpRequestContentType type)
    {
        return type switch
        {
            Contracts.Models.Enums.HttpRequestContentType.ApplicationJson => Common.Enums.HttpRequestContentType.ApplicationJson,
            Contracts.Models.Enums.HttpRequestContentType.ApplicationXml => Common.Enums.HttpRequestContentType.ApplicationXml,
            Contracts.Models.Enums.HttpRequestContentType.TextXml => Common.Enums.HttpRequestContentType.TextXml,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    /// <summary>
    /// Maps Get, Post, Put and Delete from the Contracts method enum onto the Common enum. Any
    /// other value, including an undefined numeric one, throws ArgumentOutOfRangeException.
    /// </summary>
    private static Common.Enums.HttpRequestMethod MapHttpMethodEnum(Contracts.Models.Enums.HttpRequestMethod method)
    {
        return method switch
        {
            Contracts.Models.Enums.HttpRequestMethod.Get => Common.Enums.HttpRequestMethod.Get,
            Contracts.Models.Enums.HttpRequestMethod.Post => Common.Enums.HttpRequestMethod.Post,
            Contracts.Models.Enums.HttpRequestMethod.Put => Common.Enums.HttpRequestMethod.Put,
            Contracts.Models.Enums.HttpRequestMethod.Delete => Common.Enums.HttpRequestMethod.Delete,
            _ => throw new ArgumentOutOfRangeException(nameof(method), method, null)
        };
    }
}
