/// <summary>
/// A piece of work TaskExecutor runs on the main thread.
/// </summary>
public delegate void Task();
