@rem Stand-in for java.exe and the game: prints the command line that Play gave it and waits for a key.
@echo %*
@pause
