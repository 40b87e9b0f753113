/*
 * Handler types of the LongTransactionManager events.
 */
namespace Solvania.Renvevel.ApplicationServices;

public delegate void LongTransactionEventHandler(object sender, LongTransactionEventArgs e);
public delegate void CheckingOutEventHandler(object sender, LongTransactionEventArgs e);
