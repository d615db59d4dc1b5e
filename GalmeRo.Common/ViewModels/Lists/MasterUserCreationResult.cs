/*
 * Declares an empty abstract record; only derived records can be instantiated.
 */
namespace GalmeRo.Common.ViewModels.Lists;

public abstract record MasterUserCreationResult;
