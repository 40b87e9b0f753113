/*
 * The handler types of Publisher's events. Each is called with the Publisher as sender.
 */
namespace Solvania.Renvevel.Publishing;

/// <summary>
/// Handlers of these types run inside host reactor calls, and MgReactor.Fire reports any exception
/// they let escape rather than passing it back to the host.
/// </summary>
public delegate void AboutToBeginBackgroundPublishingEventHandler(object sender, AboutToBeginBackgroundPublishingEventArgs e);

public delegate void AboutToBeginPublishingEventHandler(object sender, AboutToBeginPublishingEventArgs e);

/// <summary>
/// Gets only the sheet's name, copied into a new string from the host's info block.
/// </summary>
public delegate void BeginPublishingSheetEventHandler(object sender, BeginPublishingSheetEventArgs e);

public delegate void BeginAggregationEventHandler(object sender, BeginAggregationEventArgs e);

/// <summary>
/// The four end-of-job handlers share PublishEventArgs, whose IsCancelled is true when the host's
/// cancelled flag is nonzero.
/// </summary>
public delegate void AboutToEndPublishingEventHandler(object sender, PublishEventArgs e);

public delegate void AboutToMoveFileEventHandler(object sender, PublishEventArgs e);

public delegate void EndPublishEventHandler(object sender, PublishEventArgs e);

public delegate void CancelledOrFailedPublishingEventHandler(object sender, PublishEventArgs e);

/// <summary>
/// Its args hold the host's COM pointer, its info block and whether the job runs in the background.
/// </summary>
public delegate void InitPublishOptionsDialogEventHandler(object sender, PublishUIEventArgs e);

public delegate void BeginSheetEventHandler(object sender, PublishSheetEventArgs e);

public delegate void EndSheetEventHandler(object sender, PublishSheetEventArgs e);

public delegate void BeginEntityEventHandler(object sender, PublishEntityEventArgs e);

public delegate void EndEntityEventHandler(object sender, PublishEntityEventArgs e);
